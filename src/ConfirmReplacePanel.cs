/*
 * Configures and shows a confirmation panel for the unit being placed. Initialization chooses a
 * button layout from the unit's type and its Replace flags; each layout sets the background width
 * and which of the five buttons are active, then re-lays out the table. MakeActive and
 * MakeUnActive show and hide the panel. While the panel is shown, the current unit's sphere or
 * capsule collider radius is enlarged by a fixed factor and shrunk back on hide, so the two calls
 * must be paired for the same unit. StartCheckConfirmReplace passes the Replace to the buttons
 * through a shared static field and starts checks on the confirm buttons.
 */
using UnityEngine;

public class ConfirmReplacePanel : MonoBehaviour
{
    public ConfirmReplace confirm;
    public ConfirmReplace cancel;
    public ConfirmReplace delete;
    public ConfirmReplace rotate;
    public ConfirmReplace backToStock;

    public Unit currentUnit;

    public UISprite back;
    public UITable grid;

    private static ConfirmReplacePanel _instance;
    /// <summary>
    /// Collider radius scale used while the panel is shown: a radius of 0.5 becomes 0.85 and
    /// returns to 0.5 on hide. Hiding divides by this value, so it must stay nonzero.
    /// </summary>
    private float coefficient = 1.7f;

    public static ConfirmReplacePanel Instance
    {
        get
        {
            //если не установлено, то
            if (_instance == null)
            {
                //A: Unity3D Only allows you to get active references.
                //If you want to find inactive objects check all existing by Resources.FindObjectsOfTypeAll()
                //or enable the object, get the reference and disable it again.
                _instance = FindObjectOfType<ConfirmReplacePanel>(); //ищем синглтон
            }
            return _instance;
        }
    }

    /// <summary>
    /// Expects go to carry a Replace component; Unit may be absent, since the type checks are
    /// simply false on null.
    /// </summary>
    public void Initialization(GameObject go)
    {
        Unit unit = go.GetComponent<Unit>();
        Replace replace = go.GetComponent<Replace>();

        // The order of checks decides the layout. Shop or non-removable items never get delete or
        // back-to-stock, and non-tile Decor or Golden among them gets rotate only. Next, non-tile
        // Decor outside an expedition gets every button. Any other non-tile Decor or Golden gets
        // rotate and delete. Everything else gets confirm, cancel and delete.
        if (replace.fromShop || replace.cantBeRemoved)
        {
            if (unit is Decor || unit is Golden)
            {
                if (!replace.isTile)
                {
                    MakePanelRotateNonRemove();
                    return;
                }
            }
            MakePanelForNonRemoveItem();
        }
        else if (unit is Decor && !replace.isTile && !WorldManager.instance.IsExpedition)
        {
            MakePanelForBackItemToStock();
        }
        else if (unit is Decor || unit is Golden)
        {
            if (!replace.isTile)
            {
                MakePanelRotate();
            }
            else
            {
                MakePanel();
            }
        }
        else
        {
            MakePanel();
        }
    }
    private void MakePanelForBackItemToStock()
    {
        // Widths follow the number of visible buttons: 660 for five, 530 for four, 400 for three,
        // 270 for two.
        back.SetDimensions(660, 128);
        NGUITools.SetActive(confirm.gameObject, true);
        NGUITools.SetActive(cancel.gameObject, true);
        NGUITools.SetActive(rotate.gameObject, true);
        NGUITools.SetActive(delete.gameObject, true);
        NGUITools.SetActive(backToStock.gameObject, true);
        // Called after the buttons are toggled so the table lays out again with the new set.
        grid.Reposition();
    }
    private void MakePanelRotate()
    {
        back.SetDimensions(530, 128);
        NGUITools.SetActive(confirm.gameObject, true);
        NGUITools.SetActive(cancel.gameObject, true);
        NGUITools.SetActive(rotate.gameObject, true);
        NGUITools.SetActive(delete.gameObject, true);
        NGUITools.SetActive(backToStock.gameObject, false);
        grid.Reposition();
    }
    private void MakePanelRotateNonRemove()
    {
        back.SetDimensions(400, 128);
        NGUITools.SetActive(confirm.gameObject, true);
        NGUITools.SetActive(cancel.gameObject, true);
        NGUITools.SetActive(rotate.gameObject, true);
        NGUITools.SetActive(delete.gameObject, false);
        NGUITools.SetActive(backToStock.gameObject, false);
        grid.Reposition();
    }

    private void MakePanelForNonRemoveItem()
    {
        back.SetDimensions(270, 128);
        NGUITools.SetActive(confirm.gameObject, true);
        NGUITools.SetActive(cancel.gameObject, true);
        NGUITools.SetActive(rotate.gameObject, false);
        NGUITools.SetActive(delete.gameObject, false);
        NGUITools.SetActive(backToStock.gameObject, false);
        grid.Reposition();
    }

    private void MakePanel()
    {
        back.SetDimensions(400, 128);
        NGUITools.SetActive(confirm.gameObject, true);
        NGUITools.SetActive(cancel.gameObject, true);
        NGUITools.SetActive(delete.gameObject, true);
        NGUITools.SetActive(rotate.gameObject, false);
        NGUITools.SetActive(backToStock.gameObject, false);
        grid.Reposition();
    }


    public void MakeActive(Unit unit)
    {
        // Assigned before ResizeCollider, which acts on currentUnit and does nothing while it is
        // null.
        currentUnit = unit;
        ResizeCollider(true);
        NGUITools.SetActive(back.gameObject, true);
        NGUITools.SetActive(grid.gameObject, true);
    }

    public void MakeUnActive()
    {
        // Runs before currentUnit is cleared so the same collider is shrunk back. Calling
        // MakeActive twice without this would enlarge it twice.
        ResizeCollider(false);
        NGUITools.SetActive(back.gameObject, false);
        NGUITools.SetActive(grid.gameObject, false);
        currentUnit.GetComponent<Replace>().StopHighlight();
        currentUnit = null;
        DuplicateController.instance.duplicateView.EnableDisableTutorialText(false, DuplicateView.TutorialTextType.Confirm);
    }

    private void ResizeCollider(bool makeBigger)
    {
        if (currentUnit == null)
        {
            return;
        }

        Collider collider = currentUnit.GetComponent<Collider>();
        if (collider == null)
        {
            return;
        }

        // Only sphere and capsule colliders are scaled; other collider types keep their size.
        // Multiplying and later dividing by the same factor restores the radius up to float
        // rounding.
        if (collider is SphereCollider)
        {
            SphereCollider sphereCollider = currentUnit.GetComponent<SphereCollider>();
            if (makeBigger)
            {
                sphereCollider.radius *= coefficient;
            }
            else
            {
                sphereCollider.radius /= coefficient;
            }
        }
        else if (collider is CapsuleCollider)
        {
            CapsuleCollider capsuleCollider = currentUnit.GetComponent<CapsuleCollider>();
            if (makeBigger)
            {
                capsuleCollider.radius *= coefficient;
            }
            else
            {
                capsuleCollider.radius /= coefficient;
            }
        }
    }

    public delegate void UnitDelete(Replace replace);
    public delegate void UnitFree(Replace replace);
    public delegate void UnitTake(Replace replace);

    public void StartCheckConfirmReplace(Replace rep)
    {
        // By default this finds only active children, so hidden confirm buttons get no check.
        ConfirmReplace[] confirmReplaces = GetComponentsInChildren<ConfirmReplace>();
        // The static field is set before any coroutine starts so each Check sees this Replace. It
        // is shared by all ConfirmReplace instances, so a later call overwrites it.
        ConfirmReplace.replace = rep;
        foreach (ConfirmReplace confirmReplace in confirmReplaces)
        {
            if (confirmReplace.isConfirmButton)
            {
                StartCoroutine(confirmReplace.Check());
            }
        }
    }

    private void OnDestroy()
    {
        // Clears the static reference so the Instance getter searches again instead of returning a
        // destroyed object.
        _instance = null;
    }
}
