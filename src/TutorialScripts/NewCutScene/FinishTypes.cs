namespace TutorialScripts.NewCutScene
{
    /// <summary>
    /// How an act reports completion: in sequence or in parallel with the next act, either at once
    /// or after its timer.
    /// </summary>
    public enum FinishTypes
    {
        Sequence,
        Paralel,
        SequenceTimer,
        ParalelTimer
    }
}
