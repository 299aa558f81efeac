/*
 * Shows a finished crafting result with its icon and a take button. Taking it launches a flying
 * copy of the icon, hides the picked unit's material sample queue if it has one, and switches the
 * recipe panel to its empty state. OnTakeButtonClick disables the button, and RefreshFinishedItem
 * re-fills the view and enables it again, so one result is taken per refresh. GetOutSid reads the
 * output sid of the picked unit's first formula from crafting data.
 */
using UnityEngine;

public class FinishedItem : MonoBehaviour
{
    public RecipePanel recipePanel;
    public BoxCollider takeButtonCollider;
    public UI2DSprite icon;
    public UILabel label;

    private int sid;

    /// <summary>
    /// Stores the sid so a later take click flies the same item; it does not touch the button
    /// collider.
    /// </summary>
    public void Initialization(int sid)
    {
        this.sid = sid;
        icon.sprite2D = SpriteManager.instance.GetSprite(sid);
        label.text = Lang.localeDictionary["flash:1504608220575"];
    }

    public void OnTakeButtonClick()
    {
        // Disabled first so repeated clicks cannot spawn more flying items until
        // RefreshFinishedItem turns it back on.
        takeButtonCollider.enabled = false;
        MakeFly(this.sid, icon.transform);

        // The picked unit may have no queue among its children, hence the null check.
        MaterialSampleQueue msq = RaycastThrow.Instance.pickedUnit.GetComponentInChildren<MaterialSampleQueue>();
        if (msq != null)
           msq.SetVisible(false); 

        recipePanel.SwitchToEmpty(string.Empty);
    }

    public void RefreshFinishedItem(int sid)
    {
        Initialization(sid);
        takeButtonCollider.enabled = true;
    }

    private void MakeFly(int rewardId, Transform parentTrans)
    {
        int amount = 1;
        Vector3 scale = new Vector3(1.6f, 1.6f, 1.6f);

        OverDepthItems.instance.SetActive(true);
        for (int i = 0; i < amount; i++)
        {
            GameObject newRew = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            newRew.transform.position = parentTrans.position;
            newRew.transform.localScale = scale;

            // Items spawned left of x = -100 get side 1 and all others get -1; the value is passed
            // to boom as its last argument.
            int directSide = 0;
            if (newRew.transform.position.x < -100)
            { directSide = 1; }
            else
            { directSide = -1; }

            newRew.GetComponent<CollectedItem>().sid = rewardId;
            newRew.GetComponent<CollectedItem>().achievement = true;
            NGUITools.SetActive(newRew.GetComponent<CollectedItem>().shine, true);
            newRew.GetComponent<CollectedItem>().StartCoroutine(newRew.GetComponent<CollectedItem>().boom(true, Vector3.zero, 1.5f, directSide));
            
            OverDepthItems.instance.LastObjectSpawned(newRew);
        }
    }

    public int GetOutSid()
    { 
        // Only the first entry of the unit's formulaId list is parsed, and int.Parse throws
        // FormatException if that entry is not numeric.
        int targetCrID = int.Parse(RaycastThrow.Instance.pickedUnit.GetComponent<Unit>().formulaId[0]);
        GameDataModel.CraftingData crData = GameData.GetModel<GameDataModel.CraftingDataModels>().GetCrafting(targetCrID);
        
        
        return crData.Out;
    }
}
