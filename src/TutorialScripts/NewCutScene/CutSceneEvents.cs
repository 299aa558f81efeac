namespace TutorialScripts.NewCutScene
{
    /// <summary>
    /// Event a cut-scene step waits for before it starts; None starts it at once.
    /// </summary>
    public enum CutSceneEvents
    {
        None,
        OnAllUnitsLoad
    }
}
