/*
 * Places a tip window at the top-right corner of its parent widget, moved by half a sales cell
 * when the sales grid has items, and sets up a sliding position tween for it. Clicks on the window
 * are passed on through ClickEvent.
 */
using UnityEngine;
using System.Collections;

public class QuestTipWindow : TipWindow
{
    public float width;
    public float height;
    public TweenPosition tween;
    public event System.EventHandler ClickEvent;
    public override void Initialize(object[] args)
    {
        base.Initialize(args);
        Width = width;
        Height = height;
        initPosition();
    }

	/// <summary>
	/// Polls every three seconds until the window queue is empty, then positions the window.
	/// </summary>
	private IEnumerator init()
	{
		while(WindowManager.instance.WindowsQueue.Count > 0)
		{
			yield return new WaitForSeconds(3);
		}
		initPosition();
	}
    
    private void initPosition()
    {
        var salesBankSize = 0f;
        var salesPresenter = TopPanelBridge.UIPanel.GetSalesPresenter();
        // When the sales grid has at least one item, the tip is shifted by half a sales grid cell
        // width.
        if(salesPresenter.salesGrid.GetChildList().Count > 0)
        {
            salesBankSize = salesPresenter.salesGrid.cellWidth / 2f;
        }
        UIRect tipParentRect = tipParent.GetComponent<UIRect>();
        
        Vector3 tempPost = transform.position;
        tempPost.x = tipParentRect.worldCorners[2].x;
        transform.position = tempPost;
        tempPost = transform.localPosition;
        // For example, a Width of 200 and a cell width of 100 put from.x 150 left of the corner
        // and to.x 100 right of it, a travel of 250.
        tempPost.x -= ((this.Width / 2) + salesBankSize);
        tempPost.y += ((this.Height) * 2);
        transform.localPosition = tempPost;
        
        tween = GetComponent<TweenPosition>();
        // The tween is disabled so it does not play on its own, and Sample(1) then places the
        // window at the to position.
        tween.enabled = false;
        tween.duration = 0.5f;
        Vector3 from = transform.localPosition;
        Vector3 to = from;
        to.x += (this.Width + salesBankSize);
        
        tween.from = from;
        tween.ResetToBeginning();
        tween.to = to;
        tween.temp = from;
        tween.Sample(1f, false);
    }
    
    private void OnClick()
    {
        if (ClickEvent != null)
        {
            ClickEvent(this, System.EventArgs.Empty);
        }
    }
    
    private void OnDestroy()
    {
        // Releases the references to all subscribers when the window is destroyed.
        ClickEvent = null;
    }
}
