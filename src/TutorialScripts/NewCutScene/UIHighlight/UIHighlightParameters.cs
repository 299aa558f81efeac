/*
 * Serialized settings for a highlight step: which window to use, and which item in it through
 * ItemOrderInGrid. ItemOrderInGrid is an auto-property, which Unity's serializer does not save.
 */
namespace TutorialScripts.NewCutScene.UIHighlight
{
    [System.Serializable]
    public class UIHighlightParameters : BaseParameters
    {
        public int ItemOrderInGrid { get; set; }
        public WindowType WindowTypeName;

        public enum WindowType
        {
            NaN, ConstructionWindow, ProductionWindow, ProductFieldWindow, ShopWindow
        }
    }
}
