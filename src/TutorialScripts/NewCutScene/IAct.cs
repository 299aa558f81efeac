namespace TutorialScripts.NewCutScene
{
    /// <summary>
    /// One cut-scene step: Execute starts it with its parameters, OnComplete is called when it ends.
    /// </summary>
    public interface IAct
    {
        System.Action OnComplete { get; set; }

        void Execute(BaseParameters parameters);
    }
}
