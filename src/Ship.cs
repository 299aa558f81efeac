/*
 * Runs a ship's timed upgrade: StartWork turns the stored finish time into seconds remaining,
 * Check counts them down once a second, and Upgrade then raises the level and clears the upgrade
 * state. The island comes from the nearest Replace at or above the parent, and the starting level
 * from the backpack level.
 */
using UnityEngine;
using System.Collections;
using GameDataModel;

public class Ship : Unit
{
	int constructTime;
	int startTime;
	int finishTime;
	
	bool helpFromQuest;
	
	Animator animator;

  public override void Start()
  {
    base.Start();
    replace.unitIsland = transform.parent.GetComponentInParent<Replace>().unitIsland;
			
    helpFromQuest = false;
    replace.oldSortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
    animator = GetComponent<Animator>();
    unitLevel = UserController.instance.backPackLevel;
    RefreshCapacity();
  }

  public override bool OnHelp(object param) {
		base.OnHelp(param);
		helpFromQuest = true;
		Clicked();
		return true;
	}

	public override void Clicked()
	{
        if (WorldManager.instance.IsFriendWorld)
            return;
		App.instance.EnableDisableCamera(true);
	}

  public override void StartWork(int upgrade, int crafted, string fId) {
				base.StartWork(upgrade, crafted, fId);
        int currentTime = UnixTime.instance.GetNowTime();
        int ct = 0;
        finishTime = upgrade;
        // Remaining seconds until the unix finish time. Finishing at now+5 gives five one-second
        // waits before Upgrade runs.
        ct = upgrade - currentTime;
        if (ct <= 0) {
            ct = 0;
            upgrade = 0;
        } else {
            cantClick = true;
						TopPanelBridge.UIPanel.Refresh();
        }
        constructTime = ct;
        StartCoroutine("Check");
    }

    IEnumerator Check() {
        // Exits without upgrading only when no time is left and no upgrade is pending. An overdue
        // pending upgrade runs immediately.
        if (constructTime <= 0 && upgrade == 0)
            yield break;
        while (constructTime > 0) {
            yield return new WaitForSeconds(1f);
            constructTime--;
        }
        Upgrade();
    }
    
    protected override void RefreshTime() {
			int currentTime = UnixTime.instance.GetNowTime();
			constructTime = upgrade - currentTime;
		}

    protected override void Upgrade() {
        TopPanelBridge.UIPanel.Refresh();
        unitLevel += 1;
        formulaId[0] = "0";
        upgrade = 0;
				crafted = 0;
				RefreshCapacity();
    }
    
    private void RefreshCapacity () {
		}
}
