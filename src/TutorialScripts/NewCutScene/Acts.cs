namespace TutorialScripts.NewCutScene
{
    /// <summary>
    /// Kinds of cut-scene steps; CutSceneActCreator maps each to its act component.
    /// </summary>
    public enum Acts
    {
        MarkAct,
        Highlight,
        Tween,
        WalkTo,
        FocusAct,
        SayAct,
        ChangeInterfaceStateAct,
        FollowAct,
        UnFollowAct,
        BlockInterfaceAct,
        UnblockInterfaceAct,
        UIHighlightAct,
        ClickAct,
        InstantiateAct,
        DestroyAct,
        FadeAct,
        UnFadeAct,
        MoveAct,
        HandAct,
        MarkUIAct,
        DragAct,
        Delay,
        EventAct
    }
}
