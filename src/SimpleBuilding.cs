/*
 * A building unit that rises through construction stages and, once its level reaches the last
 * stage, hands control to a separate finalState unit. Start loads the stage data and sets the
 * level thresholds. Clicked and StartWork lead to Upgrade. Upgrade or Start then calls
 * SwitchFinalState, whose coroutine retires this component, so finalState must start disabled.
 */
using UnityEngine;
using System.Collections;

public class SimpleBuilding : Unit {
	Animator animator;
	private GameDataModel.SingledecorData unitInfo;

	[SerializeField]
	Unit finalState;

	bool IsBuilded
	{
		get
		{
			// openProductLevel is set to maxLevel in Start, so with three stages the building
			// counts as built at level 3.
			return unitLevel >= openProductLevel;
		}
	}

	void Start()
	{
		base.Start();

		unitInfo = GameData.GetModel<GameDataModel.SingledecorDataModel>().GetSingledecor(sid);
		if(unitInfo == null){
			Debug.LogError("тип sida-a " + sid + " нужно добавить в SingledecorParser");
			return;
		}

		// finalState is meant to be enabled only by the swap coroutine, so an early enabled state
		// is forced off here.
		if(finalState.enabled)
		{
			Debug.LogWarning("Финальная стадия здания должна быть выключена изначально");
			finalState.enabled = false;
		}

        animator = GetComponent<Animator>();

        maxLevel = unitInfo.Devel.Obj.Count;
        openProductLevel = maxLevel;

        animator.SetInteger("Level", unitLevel);

        if (!IsBuilded)
        {
            CreateNotification(type);
        }

        if (IsBuilded)
        {
            SwitchFinalState();
        }
	}
	
	public override void Clicked ()
	{
        base.Clicked();

        if (WorldManager.instance.IsFriendWorld)
        {
            return;
        }

        // A click on a unit that is not in NeedCollect only marks it that way, and the next click
        // collects.
        if (unitState == UnitState.NeedCollect)
		{
            Collect(IsBuilded);
		}else
		{
			unitState = UnitState.NeedCollect;
		}
	}

	public override void Collect (bool isConstruct)
	{
        OpenWindow();

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);
	}

    public override void OpenWindow()
    {
        Hashtable param = new Hashtable();

		if(unitLevel < openProductLevel)
		{
			param.Add("data", unitInfo.Devel);
			WindowManager.instance.AddWindowToQueue(WindowUtility.constructWindow, WindowPriority.Normal, param);
		}
		else
		{
			WindowManager.instance.helper.OpenSimpleWindow(sid, WindowPriority.Normal, null, SimpleWindowType.Singledecor);
		}
    }

	public override void StartWork(int upgrade, int crafted, string fid)
	{
		base.StartWork(upgrade, crafted, fid);

		if(!IsBuilded)
		{
			Upgrade();
		}
	}

    protected override void Upgrade()
    {
        TopPanelBridge.UIPanel.Refresh();
        unitState = UnitState.NeedCollect;
        unitLevel++;

        animator.SetInteger("Level", unitLevel);

        WorldManager.instance.UpdateUnit(replace.unitIsland.name, this);

        if (IsBuilded)
        {
            SwitchFinalState();
        }
    }

    void SwitchFinalState()
    {
        HideNotification();

        // The coroutine runs on finalState because this component is destroyed partway through it,
        // and Unity stops coroutines owned by a destroyed behaviour.
        finalState.StartCoroutine(SwitchFinalStateCoroutine(this, finalState));
	}


	IEnumerator SwitchFinalStateCoroutine(Unit oldUnit, Unit newUnit)
	{
		oldUnit.enabled = false;
		newUnit.unitLevel = oldUnit.unitLevel;

		UnitsManager.instance.RemoveUnit(oldUnit);
		Destroy(oldUnit);

		// Two frames pass after the old component is destroyed before the new unit is enabled,
		// rewired and registered.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		newUnit.enabled = true;
		newUnit.GetComponent<ProdwindowShift>().unit = newUnit;
		newUnit.GetComponent<Replace>().unit = newUnit;

		UnitsManager.instance.AddUnit(newUnit);

		yield break;
	}
}
