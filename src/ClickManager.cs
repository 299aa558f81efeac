using UnityEngine;


/// <summary>
/// Routes a release to the component that handles the released object's tag. Each handler is looked
/// up on the released GameObject, and unknown tags are ignored.
/// </summary>
public class ClickManager : MonoBehaviour
{

    public void MouseDown(GameObject unit)
    {

    }
    public void MouseUp(GameObject unit)
    {
        switch(unit.tag)
        {
            case "ConfirmReplaceBar":
                // GetComponent returns null when the component is missing, so the tag and the
                // component must be on the same object.
                unit.GetComponent<ConfirmReplace>().MouseUp();
                break;
            case "Cloud":
                unit.GetComponent<MaterialSample>().MouseUp();
                break;
            case "ConstructConfirm":
                unit.GetComponent<ConstructConfirm>().MouseUp();
                break;
            case "BonusItemResource":
                unit.GetComponent<BonusItemResource>().MouseUp();
                break;
            case "BonusItem":
                unit.GetComponent<BonusItem>().MouseUp();
                break;
        } 

    }
}
