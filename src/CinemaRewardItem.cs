/*
 * Shows one cinema reward icon and a tooltip on press. Initialization stores the reward, sizes the
 * icon to 78 by 78 and tints the back by sid. Pressing raises the static down event and shows the
 * item's tooltip. Releasing raises the up event, so listeners can react to the hold.
 */
using UnityEngine;

public class CinemaRewardItem : MonoBehaviour
{
    [SerializeField] private UISprite _RewardBack;
    [SerializeField] private UI2DSprite _RewardIcon;

    private CinemaRewardItemVO _rewardVO;

    public  CinemaRewardItemVO RewardVO
    {
        get { return _rewardVO; }
        set { _rewardVO = value; }
    }

    public void Initialization(CinemaRewardItemVO rewardVO)
	{
	    RewardVO = rewardVO;

		SpriteManager.MakeSpritePerfect(_RewardIcon, 78, 78);
		_RewardIcon.sprite2D = SpriteManager.instance.GetSprite(RewardVO.sid);
        // Sid 3 gets its own back color; every other sid uses the default.
        if (RewardVO.sid == 3)
        {
            _RewardBack.color = Colors.HexToColor("F9E014FF");
        }
        else
        {
            _RewardBack.color = Colors.HexToColor("FFFFFFFF");
        }
	}

    public static event onMouseDownDelegate OnMouseDownDelegate;
    public static event onMouseUpDelegate OnMouseUpDelegate;
    private void OnPress(bool isDown)
    {
        if(isDown)
        {
            if(OnMouseDownDelegate != null)
                OnMouseDownDelegate();
            // The tooltip size comes from the back widget's width and height.
            UIWidget _toolTipSourceWidget = _RewardBack.gameObject.GetComponent<UIWidget>();
            Vector2 _toolTipSize = new Vector2(_toolTipSourceWidget.width, _toolTipSourceWidget.height);

            // Stop tooltip from self closing
            ToolTipManager.instance.showTime = 60f;
            ToolTipManager.instance.ShowToolTipBySid(transform.parent.parent.parent.gameObject, RewardVO.sid.ToString(), 
                                                                                _toolTipSize, 
                                                                                new Vector2(0f, 1f), 
                                                                                false, 
                                                                                false, 
                                                                                -1);
        }
        else
        {
            if(OnMouseUpDelegate != null)
                OnMouseUpDelegate();
        }
    }

    public delegate void onMouseDownDelegate();

    public delegate void onMouseUpDelegate();
}
