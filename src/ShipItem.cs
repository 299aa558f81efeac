/*
 * A ship or storage slot that shows an item's sprite and count and has a storage sort order.
 * Clicking it shows its tooltip, starting a drag raises dragedToShipEvent, and CreateUnitFromShop
 * places a unit of that sid in the world.
 */
using System;
using UnityEngine;

public class ShipItem : MonoBehaviour, ISortable
{
	public UI2DSprite sprite;
	public UILabel countLabel;
    public GlowController glowControl;

	public int sid;
    public int count;
    
    public int SortOrder
    {
		get; set;
	}

	public event EventHandler dragedToShipEvent;

	/// <summary>
	/// sid and count must be set before Start, because the sprite, label and sort order are read
	/// from them only here.
	/// </summary>
	void Start ()
	{
		sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		countLabel.text = count.ToString();
		SortOrder = GameData.GetModel<GameDataModel.StorageDataModel>().GetOrder(sid);
		SpriteManager.MakeSpritePerfect(sprite, 86, 86);
	}

    private void OnClick()
    {
    	// The tooltip is anchored to the item's grandparent object.
    	ToolTipManager.instance.ShowToolTipBySidAuto(this.gameObject.transform.parent.parent.gameObject, 
    	                                             gameObject, 
	                                                 sid.ToString(), 
	                                                 Vector2.zero, 
	                                                 Vector2.zero, 
	                                                 true);
	}


    public void CreateUnitFromShop()
    {
        var pos = RaycastSingle.GetPositionInGrid(true);
        // Duplicates a unit at RaycastSingle's grid position, marks it as a new shop placement,
        // centers the camera on it and hands it to RaycastThrow as the active unit for
        // replacement.
        var go = DuplicateController.instance.DuplicateUnit(pos, true, sid);
        Replace replace = go.GetComponentInChildren<Replace>();
        replace.fromShop = true;
        replace.isStart = true;
        MonoSingleton<CameraScale>.Instance.cameraControl.CenterToGameObject(go, false);

        RaycastThrow.Instance.activeUnitForReplace = replace.gameObject;
    }

	void OnDragStart()
	{
		if(dragedToShipEvent != null)
			dragedToShipEvent(this, EventArgs.Empty);
	}
}
