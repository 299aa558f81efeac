/*
 * Shows one required material of an order: its icon, a count label, and either a checkmark when
 * Stock holds enough or a search button when it does not. A press shows a tooltip for the material
 * and, if released within 0.2 seconds, starts a search for it. MakeItemOutline pulses the outline
 * of a missing material. OrderRequireVO is the plain sid and count pair stored in an order.
 */
using System;
using System.Collections;
using UnityEngine;
using Others;

public class OrderRequireItem : MonoBehaviour
{
	public UILabel countLabel;

	public UISprite checkmarkIcon;
	public GameObject searchButton;
	public UI2DSprite outlineSprite;
	public UI2DSprite materialIcon;

	private bool isPressed;

	private int sid;

	private int need;

	private int has;
	public static event Action UpdateSelectOrder;

	/// <summary>
	/// has is read from Stock only here, so the label and checkmark reflect stock at
	/// initialization. Example: has 3 and need 5 give 3/5 with the search button; has 7 and need 5
	/// show just 5 with the checkmark.
	/// </summary>
	public void Initialization(int sid, int need)
	{
		SpriteManager.MakeSpritePerfect(materialIcon, 78, 78);
		SpriteManager.MakeSpritePerfect(outlineSprite, 78, 78);
		materialIcon.sprite2D = SpriteManager.instance.GetSprite(sid);
		outlineSprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		
		this.sid = sid;
		this.need = need;
		has = Stock.instance.GetMaterialCount(sid);

		if (has >= need)
		{
			countLabel.text = need.ToString();
		}
		else
		{
			countLabel.text = has + "/" + need;
		}

		updateState();
	}

	private void updateState()
	{
		if (has >= need)
		{
			checkmarkIcon.enabled = true;
			searchButton.SetActive(false);
		}
		else
		{
			checkmarkIcon.enabled = false;
			countLabel.enabled = true;
			searchButton.SetActive(true);
		}
	}

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			isPressed = true;
			var moreSelectedWidget = materialIcon.gameObject.GetComponent<UIWidget>();
			var size = new Vector2(moreSelectedWidget.width, moreSelectedWidget.height);
			ToolTipManager.instance.showTime = 60f;
			ToolTipManager.instance.ShowToolTipBySid(this.gameObject, sid.ToString(), size, new Vector2(0,1), false,false,-1);
			// The coroutine is started by name so that StopCoroutine with the same name cancels a
			// pending one; a new press restarts the 0.2 second wait instead of running two.
			StopCoroutine("ClickWait");
			StartCoroutine("ClickWait");
		}
		else
		{
			isPressed = false;
		}
	}

	/// <summary>
	/// Returns without animating when Stock already holds need units of sid.
	/// </summary>
	public void MakeItemOutline()
	{
		if (Stock.instance.CheckMaterial(sid, need))
		{
			return;
		}
		
		iTween.PunchScale(outlineSprite.gameObject, iTween.Hash("x", 1.1f, "y", 1.1f, "time", 0.55f, "easetype", iTween.EaseType.easeOutElastic));
		StartCoroutine(onCompleteCallback());
	}

	public IEnumerator onCompleteCallback()
	{
		yield return new WaitForSeconds(0.6f);
	}
	
	/// <summary>
	/// After 0.2 seconds, a press that has already been released counts as a tap and triggers
	/// Search; a press still held only keeps the tooltip.
	/// </summary>
	IEnumerator ClickWait()
	{
		yield return new WaitForSeconds(0.2f);
		if (isPressed==false)
		{
			Search();
		}
	}

	public void Search()
	{
		if (Stock.instance.CheckMaterial(sid, need))
		{
			return;
		}
		Others.FindUtil.Find(sid, null);
	}
}

[Serializable]
public class OrderRequireVO
{
	public int sid;

	public int count;

	public OrderRequireVO(int sid, int count)
	{
		this.sid = sid;
		this.count = count;
	}
}
