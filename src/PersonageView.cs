/*
 * Drives the hero's visible behaviour: it walks the hero to empty ground the player taps, opens
 * the hero choice window when the hero is clicked, and applies the chosen look. Initialize stores
 * the controller and model, hooks the click, tap and teleport events, then calls UpdateView, and
 * OnDestroy removes the same handlers. UpdateView either queues the choice window while no look is
 * chosen or swaps the animator controller and material for the male or female look.
 */
using System;
using System.Collections;
using UnityEngine;
using Workers;

[RequireComponent(typeof(Workers.TechnoController), typeof(PersonageModel))]
public class PersonageView : TechnoView
{
    [SerializeField]
    RuntimeAnimatorController boyAnimatorController;
    [SerializeField]
    RuntimeAnimatorController girlAnimatorController;
    [SerializeField]
    Material boyMaterial;
    [SerializeField]
    Material girlMaterial;

    /// <summary>
    /// Handler for taps on empty ground: the tap becomes a grid cell on the unit's island. A walk
    /// starts only when that cell is open and the hero is not collecting, running or riding, so a
    /// tap in those states is dropped, not queued.
    /// </summary>
    private void MoveToPosition(Vector3 basicPosition, Vector3 targetPosition)
    {
        var targetGrid = this._model.replace.unitIsland.ConvertToGrid(basicPosition, targetPosition);

        if (this.TargetGridIsOpen(targetGrid) && !this._model.status.Equals(WorkerStatus.Collecting) && !this.walk.IsRun && !this.walk.IsHorseRide)
        {
            this.walk.HeroWalkTo(targetGrid);
        }
    }

    /// <summary>
    /// The float coordinates are cast to int, which truncates toward zero, so (3.7, 2.2) checks
    /// cell (3, 2).
    /// </summary>
    public bool TargetGridIsOpen(Vector2 position)
    {
        var _island = this._model.replace.unitIsland;
        return _island.IsThisGridIsOpen((int)position.x, (int)position.y);
    }

    /// <summary>
    /// Handler for PersonageModel.OnClick, which always passes true; UpdateView queues the same
    /// window with openByClick false.
    /// </summary>
    private void OpenChoosePersonageWindow(bool openByClick)
    {

        // No choice window opens in a friend's world or while the hero is collecting.
        if (WorldManager.instance.IsFriendWorld || this._model.status.Equals(WorkerStatus.Collecting))
        {
            return;
        }

        var argumetns = new Hashtable();
        argumetns.Add("personageView", this);
        argumetns.Add("openByClick", openByClick);

        WindowManager.instance.AddWindowToQueue(WindowUtility.choosePersonageWindow, WindowPriority.Low, argumetns);
    }

    /// <summary>
    /// The model must be a PersonageModel, because SubscribeOnEvents casts it and an invalid cast
    /// throws there.
    /// </summary>
    public override void Initialize(TechnoController controller, TechnoModel model)
    {
        this._controller = controller;
        this._model = model;
        this.SubscribeOnEvents();
        this.UpdateView();
    }

    private void SubscribeOnEvents()
    {
        ((PersonageModel)this._model).OnClick += this.OpenChoosePersonageWindow;
        RaycastThrow.OnEmptyMouseUpNotDrag += this.MoveToPosition;
        this.walk.OnTeleportHero += this.GoFromAlpha;
    }

    /// <summary>
    /// Removes exactly the handlers SubscribeOnEvents added, so a destroyed view receives no more
    /// taps, clicks or teleports.
    /// </summary>
    private void UnsubscribeFromEvents()
    {
        this.walk.OnTeleportHero -= this.GoFromAlpha;
        RaycastThrow.OnEmptyMouseUpNotDrag -= this.MoveToPosition;
        ((PersonageModel)this._model).OnClick -= this.OpenChoosePersonageWindow;
    }


    void OnDestroy()
    {
        this.UnsubscribeFromEvents();
    }

    public void UpdateView()
    {
        switch (SceneGameData.instance.HeroView)
        {
            // No look chosen yet: the choice window is queued above other windows after 0.1
            // seconds, and the return skips Rebind because the animator was not changed.
            case HeroView.Default:
                WindowManager.instance.AddToQueueWithDelay(WindowUtility.choosePersonageWindow, WindowPriority.OverOtherWindows, new Hashtable() {
                { "personageView", this },
                {"openByClick", false } }
                    , 0.1f);
                return;
            case HeroView.Male:
                this.animator.runtimeAnimatorController = this.boyAnimatorController;
                this.spriteRenderer.material = this.boyMaterial;
                break;
            case HeroView.Female:
                this.animator.runtimeAnimatorController = this.girlAnimatorController;
                this.spriteRenderer.material = this.girlMaterial;
                break;
        }
        // Rebind resets the animator's bindings after the controller swap; a HeroView value
        // matching none of the three cases reaches this with nothing changed.
        this.animator.Rebind();
        Debug.Log("++++++++++++ Personage MATerial: " + this.spriteRenderer.material);
    }
}
