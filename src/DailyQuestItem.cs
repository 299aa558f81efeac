/*
 * Drives one daily-quest row. Pressing the row shows a tooltip keyed by its sid, and a static
 * helper finds the first open resource in a list of sids. The other handlers only play a click
 * sound or close the quest window.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuestItem : MonoBehaviour
{
	public UILabel itemNeedHave;
	public UILabel description;
	public UILabel rewardLabel;
	public UI2DSprite sprite;
	public GameObject complete;
	public GameObject reward;
	public GameObject rewardItem;
	public GameObject rewardGrid;
	
	List<int> tweenUnitSid;
	
	int find, sid;
	string qId;
	
	bool isPressed = false;
	
	public void Init (int itemNum)
	{

	}
	
	public void Help ()
	{
		SoundManager.Instance.PlaySingle("Click");

	}	
	
	void findTerritory()
	{
		DailyQuestWindow window = WindowManager.instance.GetWindow(WindowUtility.dailyQuestWindow) as DailyQuestWindow;
		window.CloseWindow(false);
	}

	void territoryHelp()
	{
	}
	
	void GoToObject()
	{
	}

	/// <summary>
	/// Walks the sids in order and stops at the first one App reports as an open resource. It calls
	/// UnderAll on that resource's Resource component before returning it. An empty list, or a list
	/// with no match, returns null.
	/// </summary>
	public static Unit GetResource(List<int> sids)
	{
		Unit resource = null;
		foreach (int sid in sids)
		{
			resource = App.instance.GetOpenResource(sid);
			
			if (resource != null)
			{
				Resource res = resource.GetComponent<Resource>();
				res.UnderAll();
				break;
			}
		}
		return resource;
	}
	
	void CreateSimpleWindow()
	{
		WindowManager.instance.helper.OpenSimpleWindow(0, WindowPriority.Normal, null, SimpleWindowType.Territory);
	}
	
	
	void zoneHelp()
	{
	}

	void OnPress(bool isDown)
	{		
		if (isDown)
		{
			isPressed = true;
			ToolTipManager.instance.showTime = 60f;
			// Sids 2, 3 and 4 pass false as the last tooltip argument and every other sid passes
			// true; the scale and offset are the same in both calls.
			if (sid == 2 || sid == 3 || sid == 4)
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, sid.ToString(), new Vector2(1f, 1f), new Vector2(-155f, 50), false);
			}
			else
			{
				ToolTipManager.instance.ShowToolTipBySidAuto(transform.gameObject, gameObject, sid.ToString(), new Vector2(1f, 1f), new Vector2(-155f, 50), true);
			}
		}
		else
		{
			isPressed = false;
		}
	}
}
