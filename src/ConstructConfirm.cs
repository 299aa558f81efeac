using System.Collections.Generic;
using GameDataModel;
using UnityEngine;

/// <summary>
/// Cloud over a unit under construction: counts down the building time, then shows the confirm
/// sign until the stage is collected. A tap on it is passed to the unit.
/// </summary>
public class ConstructConfirm : Cloud
{
	[SerializeField]
	private GameObject timerObject;

	[SerializeField]
	private TextMesh timeLabel;

	[SerializeField]
	private GameObject confirmObject;

	private int finishTime;
	private bool isComplete;

	/// <summary>
	/// workTime is the seconds of building left; 0 shows the confirm sign at once.
	/// </summary>
	public void Initialization(int workTime)
	{
		Timer.OnTick -= Tick;
		if (workTime <= 0)
		{
			CompleteProduct();
			return;
		}

		isComplete = false;
		finishTime = UnixTime.instance.GetNowTime() + workTime;
		SetActive(timerObject, true);
		SetActive(confirmObject, false);
		Tick();
		Timer.OnTick += Tick;
	}

	private void Tick()
	{
		int left = finishTime - UnixTime.instance.GetNowTime();
		if (left <= 0)
		{
			// The unit's own timer finishes the work and calls CompleteProduct.
			left = 0;
			Timer.OnTick -= Tick;
		}
		if (timeLabel != null)
		{
			timeLabel.text = TimeConverter.timeToString(left);
		}
	}

	public void CompleteProduct()
	{
		Timer.OnTick -= Tick;
		SetActive(timerObject, false);
		SetActive(confirmObject, true);
		if (partycles != null)
		{
			partycles.gameObject.SetActive(true);
		}
		// PunchPosition repeats itself, so it is started once.
		if (!isComplete)
		{
			StartCoroutine(PunchPosition());
		}
		isComplete = true;
	}

	public override void MouseUp()
	{
		if (App.instance.replaceMode)
			return;

		Unit unit = transform.parent.GetComponentInParent<Unit>();
		if (unit == null)
			return;

		RaycastThrow.Instance.pickedUnit = unit.gameObject;
		unit.Clicked();
	}

	/// <summary>
	/// The reward is already in stock; it flies out of the cloud, which then goes away.
	/// </summary>
	public void Take(Dictionary<int, int> reward)
	{
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(reward), transform.position, true));
		Destroy(gameObject);
	}

	/// <summary>
	/// Grants the reward of the stage just built (level is the new level, 1 for the first stage)
	/// and lets it fly out of the unit.
	/// </summary>
	public static void GetReward(GameObject unit, DevelData devel, int level)
	{
		if (devel == null || level < 1 || level > devel.Rew.Count)
		{
			return;
		}

		var reward = new Dictionary<int, int>();
		foreach (int sid in devel.Rew[level - 1].Keys)
		{
			reward.Add(sid, devel.Rew[level - 1][sid]);
		}

		Stock.instance.AddAll(reward);
		Treasures.instance.StartCoroutine(Treasures.instance.InstantiateBonus(Treasures.instance.ConvertToTreasureFormat(reward), unit.transform.position + new Vector3(0f, 1f, 0f), true));
	}

	public void SetPos(GameObject parent)
	{
		transform.localPosition = getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Timer.OnTick -= Tick;
	}

	private static void SetActive(GameObject target, bool isActive)
	{
		if (target != null)
		{
			target.SetActive(isActive);
		}
	}
}
