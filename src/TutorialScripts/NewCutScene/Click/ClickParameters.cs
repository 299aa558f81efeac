/*
 * Step data for ClickAct: which window to click in and the item position.
 */
namespace TutorialScripts.NewCutScene.Click
{
    [System.Serializable]
    public class ClickParameters : BaseParameters
    {
        public TutorialScripts.NewCutScene.UIHighlight.UIHighlightParameters.WindowType WindowTypeName;
        public int ItemOrderInGrid { get; set; }
    }
}
