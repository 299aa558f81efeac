/*
 * Builds one button per shop item type from a type-to-item-ids map, skipping and logging empty
 * types, then orders the buttons by their rank in ShopWindow.ButtonTypesOrder. Each button is
 * cloned from ButtonTemplate, parented under this grid and given the shop window. The sorted list
 * also sets the children's sibling order, and lookups search that same list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
public class ItemTypeButtonsContainer : MonoBehaviour
{
    public ShopWindow shopWindow;
    public ChooseItemTypeButton ButtonTemplate;
    private readonly List<ChooseItemTypeButton> _buttonsList = new List<ChooseItemTypeButton>();
    private UIGrid _uiGrid;

    public UIGrid UIGrid
    {
        get { return _uiGrid ?? (_uiGrid = GetComponent<UIGrid>()); }
    }

    public void CreateItemTypesButtons(Dictionary<ShopItemType, List<int>> itemsList)
    {
        foreach (var itemList in itemsList)
        {
            if (itemList.Value.Count == 0)
            {
                Debug.LogError("ShopItemType " + itemList.Key + " is empty");
                continue;
            }
            CreateButton(itemList.Key);
        }
        SortButtonsByShopItemType();
    }

    private void CreateButton(ShopItemType itemType)
    {
        var btnDec1 = Instantiate(ButtonTemplate.gameObject);
        btnDec1.transform.parent = transform;
        // Assigning transform.parent keeps the world scale, so the local scale is reset to the
        // template's to match it.
        btnDec1.transform.localScale = ButtonTemplate.transform.localScale;
        var targetButtonIT = btnDec1.GetComponent<ChooseItemTypeButton>();
        targetButtonIT.InitButton(itemType, shopWindow);
        _buttonsList.Add(targetButtonIT);
    }

    public ChooseItemTypeButton GetButton(ShopItemType itemType)
    {
        return _buttonsList.FirstOrDefault(obj => obj.ShopItemType.Equals(itemType));
    }

    public ChooseItemTypeButton GetFirstButton()
    {
        return _buttonsList.FirstOrDefault();
    }

    private void SortButtonsByShopItemType()
    {
        var buttonTypesOrder = ShopWindow.ButtonTypesOrder;
        for (var i = 0; i < _buttonsList.Count; i++)
        {
            for (var j = _buttonsList.Count - 1; j > i; j--)
            {
                int leftOrder;
                // A type missing from the order map yields 0, so it sorts before any positive
                // rank.
                buttonTypesOrder.TryGetValue(_buttonsList[j].ShopItemType, out leftOrder);
                int rightOrder;
                buttonTypesOrder.TryGetValue(_buttonsList[j - 1].ShopItemType, out rightOrder);
                // Only a strictly lower rank causes a swap, so equal ranks keep creation order;
                // ranks [3,1,2] become [1,2,3].
                if (leftOrder >= rightOrder)
                    continue;
                var temp = _buttonsList[j];
                _buttonsList[j] = _buttonsList[j - 1];
                _buttonsList[j - 1] = temp;
            }
        }
        for (var i = 0; i < _buttonsList.Count; i++)
            _buttonsList[i].transform.SetSiblingIndex(i);
    }
}
