/*
 * Runs a one-time box unit. A click in the player's own world generates materials from the box's
 * treasure string, adds them to stock, plays the bonus animation and reports an "open" quest
 * action. It then saves the world and deletes the unit two seconds later. The needCollect flag
 * stops the box from being collected twice.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

public class Box : Unit
{
	private readonly float ARROW_OFFSETY = -.85f;
	public Sprite[] stage;
	public string treasure;


	public override void Start()
	{
		base.Start();
		needCollect = true;
		_unitDataObj = GameData.GetModel<BoxDataModel>().GetBox(sid);
	}

	public override void Clicked()
	{
		if (WorldManager.instance.IsFriendWorld) return;

		if (needCollect)
		{
			Collect(false);
		}
	}

	public override bool OnHelp(object param)
	{
		CameraScale.Instance.cameraControl.CenterToGameObject(gameObject, true);
		HighlightUtil.HighlightObject(this.gameObject, true, false, true, true, true);
		return true;
	}

	public override void Collect(bool isConstruct)
	{
		// Cleared first, so clicks during the two-second delay grant nothing more.
		needCollect = false;
		treasure = GameData.GetModel<BoxDataModel>().GetBox(sid).Treasure;
		var materials = new Dictionary<int, int>();
		var anim = Treasures.instance.Generate(treasure, false, ref materials);
		Stock.instance.AddAll(materials);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(anim, transform.position, true));

		QuestManager.instance.CheckAction(type, "open", sid, 1, 0.5f);
		// The delay lets the bonus animation play before the unit is freed and deleted.
		StartCoroutine(Destroy());
		WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

	private IEnumerator Destroy()
	{
		yield return new WaitForSeconds(2f);
		var inst = GetComponent<Replace>();
		inst.FreeAfterDelete();
		inst.DeleteUnit();
	}

	public override void AfterPurchase()
	{
		iTween.PunchScale(gameObject,
			iTween.Hash("y", -0.2f, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
	}
}
