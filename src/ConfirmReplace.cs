/*
 * Drives the buttons of the placement bar, and each button's GameObject name chooses what it does.
 * A release first raises the shared AnyActionEvent and the button's own static event. When
 * duplication is stopped it then runs the bulk action on all duplicates, and finally the action on
 * the single static replace that every button shares. While a placement is checked, Check keeps
 * the confirm button grey and unclickable whenever the replace cannot be placed.
 */
using UnityEngine;

using System.Collections;


using Core;
using GameDataModel;

public class ConfirmReplace : Cloud
{

    public delegate void CancelDelegate();

    public delegate void ConfirmDelegate();

    public delegate void DeleteDelegate();

    public delegate void BackToStockDelegate();
    
    public delegate void RotateDelegate();

    public static string confirmReplaceTag = "ConfirmReplaceBar";

    /// <summary>
    /// Closing from a window resets the replace and cancels without switching the interface back.
    /// </summary>
    public static void Close(Window wnd = null)
    {
        replace.SetStatteToDefault();
        CancelAllActions(true);
    }

    /// <summary>
    /// Shared by all buttons, so each acts on the same placement.
    /// </summary>
    public static Replace replace;

    public bool isConfirmButton;
    
    private bool checkOnPlace;
    private int typeCost;

    public static event System.Action AnyActionEvent;
  

    public static event CancelDelegate CancelEvent;
   
    public static event ConfirmDelegate ConfirmEvent;

    public static event DeleteDelegate DeleteEvent;
 
    public static event RotateDelegate RotateEvent;

    public static event BackToStockDelegate BackToStockEvent;

    void Awake()
    {
        if (name == "ConfirmButton")
        {
            isConfirmButton = true;
        }

    }

    /// <summary>
    /// Re-evaluates once per frame until a release clears checkOnPlace.
    /// </summary>
    public IEnumerator Check()
    {
        checkOnPlace = true;
        while (checkOnPlace)
        {
            if (replace.canPlace)
            {
                GetComponent<UISprite>().spriteName = "InterTapMenuV";
                GetComponent<Collider>().enabled = true;
            }
            else
            {
                GetComponent<UISprite>().spriteName = "AcceptBttnGrey";
                GetComponent<Collider>().enabled = false;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// "Back" ignores releases entirely. MakeOne still runs after MakeAll, so with duplication
    /// stopped both the bulk and the single action happen.
    /// </summary>
    public override void MouseUp()
    {
        if (name == "Back")
        {
            return;
        }
        base.MouseUp();
        checkOnPlace = false;
        OnAnyActionEvent();
        CheckButton();
        if (DuplicateController.instance.stopDuplicate)
        {
            MakeAll();
        }

       
        MakeOne();
    }

    private void CheckButton()
    {
        switch (name)
        {
            case "CancelButton":
                OnCancelEvent();
                break;
            case "DeleteButton":
                OnDeleteEvent();
                break;
            case "ConfirmButton":
                OnConfirmEvent();
                break;
            case "RotateButton":
                OnRotateEvent();
                break;
            case "BackToStockButton":
                OnBackToStockEvent();
                break;
        }
    }

    /// <summary>
    /// Rejects the pending placement, unblocks raycasts and hides the panel; the full interface is
    /// restored only when not called from a window.
    /// </summary>
    private static void CancelAllActions(bool window = false)
    {
        replace.DeniedConfirmReplace(true);
        RaycastThrow.blocked = false;
        ConfirmReplacePanel.Instance.MakeUnActive();
        if (!window)
            InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }

    /// <summary>
    /// Camera replace mode is turned off for every button. Confirm clears tile attributes on
    /// duplicates and cancel deletes all replaces.
    /// </summary>
    void MakeAll()
    {
        CameraControl cc = Camera.main.GetComponent<CameraControl>();


        cc.isReplace = false;
        switch (name)
        {
            case "Back":
                return;
              
            case "ConfirmButton":
                DuplicateController.instance.clearTileAttribute();
                break;
            case "CancelButton":
                DuplicateController.instance.DeleteAllReplace(false);
                break;
        }
    }

    /// <summary>
    /// Nothing happens without a replace. Confirm stops on an invalid spot and for a TileDecor from
    /// the shop. Otherwise the placement is accepted and, if stock covers the price, the unit
    /// checks for duplication; if not, the full interface returns. Delete asks for confirmation
    /// except for decor. Rotate does nothing here since RotateEvent was already raised.
    /// </summary>
    void MakeOne()
    {
        if (replace== null)
            return;
        replace.isDuplicated = false;
        switch (name)
        {
            case "CancelButton":
                CancelAllActions();
                break;
            case "DeleteButton":

                if (!IsDecor())
                {
                    OpenWarningWindow();
                }
                else
                {
                    DeleteUnit();
                }
                break;
            case "ConfirmButton":
                if (!replace.canPlace)
                {
                    return;
                }

                if (IsBuildingLikeType() || IsDecor())
                {
                    SoundManager.Instance.PlaySingle("FinishBuilding");
                }

                var unit = replace.GetComponent<Unit>();

                if (unit is TileDecor && replace.fromShop)
                {
                    return;
                }

                if (!replace.isStart)
                {
                    replace.isStart = true;
                }

                if (replace.canPlace)
                {
                    replace.DeniedConfirmReplace(false);
                    ConfirmReplacePanel.Instance.MakeUnActive();
                }

                if (replace != null && unit != null)
                {
                    if (checkEnough())
                    {
                        unit.CheckForDuplicate();
                       
                    }
                    else
                    {
                        replace.isStart = true;
                        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
                    }
                }

                break;

            case "RotateButton":
                return;
            case "BackToStockButton":
                DeleteUnit();


                break;
            case "Back":
                break;
        }
    }

    /// <summary>
    /// Compares the stock count of replace.priceWhat against replace.priceCount, counting a missing
    /// material as 0. A price of 50 with 30 in stock fails, and a price of 0 always passes. Returns
    /// false when no panel exists.
    /// </summary>
    bool checkEnough()
    {
        
        if (ConfirmReplacePanel.Instance != null)
        {
            typeCost =  replace.priceWhat;
            int count =  replace.priceCount;
            int current = 0;
            if (Stock.instance.CheckMaterial(typeCost))
            {
                current = Stock.instance.GetMaterialCount(typeCost);
            }

            if (current >= count)
            {
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Empty so the base Cloud resizing does not apply to these buttons.
    /// </summary>
    protected override void Resize(float scale)
    {
    }

    public void DeleteUnit()
    {
        DeleteUnit(false);
    }

    /// <summary>
    /// Removes both the replace and its unit, then restores the interface and hides the panel. The
    /// purchase window opens only with openWindow and a nonzero typeCost, which the parameterless
    /// overload never supplies.
    /// </summary>
    private void DeleteUnit(bool openWindow, int typeCost = 0)
    {
        replace.DeleteUnit();
        replace.unit.DeleteUnit();

        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
        ConfirmReplacePanel.Instance.MakeUnActive();
        if (openWindow && typeCost != 0)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(typeCost);
        }
    }

    bool IsDecor()
    {
        Unit unit = ConfirmReplacePanel.Instance.currentUnit;
        return unit is Decor;
    }

    bool IsBuildingLikeType()
    {
        Unit unit = ConfirmReplacePanel.Instance.currentUnit;
        if (unit == null)
        {
            return false;
        }

        return (unit is Building);
        
    }

    /// <summary>
    /// Passes this button to the warning window together with the unit's title and sid.
    /// </summary>
    void OpenWarningWindow()
    {

        Unit replaceUnit = ConfirmReplacePanel.Instance.currentUnit;
       int unitSid = replaceUnit.sid;
        string unitName = Lang.GetTitle(replaceUnit.sid);

		var data = new System.Collections.Hashtable();

		data.Add("panel",this.gameObject.GetComponent<ConfirmReplace>());
		data.Add("unitName",unitName);
		data.Add("incomeSprite",unitSid);
		WindowManager.instance.AddWindowToQueue(WindowUtility.warningDeleteWindow,WindowPriority.Normal,data);
    }


    /// <summary>
    /// Left empty, like DisabledCloud, so the base Cloud enable and disable steps do not run for
    /// these buttons.
    /// </summary>
    protected override void EnabledCloud()
    {
    }

    protected override void DisabledCloud()
    {
    }

    /// <summary>
    /// Rotation does not count as an action for AnyActionEvent listeners.
    /// </summary>
    void OnAnyActionEvent()
    {
        if (name == "RotateButton")
        {
            return;
        }
        AnyActionEvent?.Invoke();
    }

    static void OnCancelEvent()
    {
        CancelEvent?.Invoke();
    }

    /// <summary>
    /// An invalid spot shakes the active unit's parent for 0.7 seconds instead of raising
    /// ConfirmEvent.
    /// </summary>
    static void OnConfirmEvent()
    {
        if (!replace.canPlace)
        {
            iTween.ShakePosition(RaycastThrow.Instance.activeUnitForReplace.transform.parent.gameObject, iTween.Hash("amount", new Vector3(0.05f,0.025f,0.025f), "time", 0.7f,"islocal",false));
            return;
        }
      
        ConfirmEvent?.Invoke();
        
        
    }

    static void OnDeleteEvent()
    {
        DeleteEvent?.Invoke();
    }

    static void OnRotateEvent()
    {
        RotateEvent?.Invoke();
    }
    
    static void OnBackToStockEvent()
    {
        BackToStockEvent?.Invoke();
    }
}
