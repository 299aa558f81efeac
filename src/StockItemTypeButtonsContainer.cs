/*
 * Rebuilds a row of item-type filter buttons from a dictionary of items grouped by type. Old
 * buttons are destroyed, then one button is cloned from the template for each non-empty type and
 * an All button is added. The list is sorted by StockWindow.ButtonTypesOrder before the grid
 * repositions. GetButton and GetFirstButton search that sorted list, so GetFirstButton returns the
 * highest-priority type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(UIGrid))]
public class StockItemTypeButtonsContainer : MonoBehaviour
{
    public StockChooseItemTypeBtn ButtonTemplate;

    public UIGrid UIGrid
    {
        get { return _uiGrid ?? (_uiGrid = GetComponent<UIGrid>()); }
    }

    private UIGrid _uiGrid;

    private List<StockChooseItemTypeBtn> _buttonsList = new List<StockChooseItemTypeBtn>();

    public void CreateItemTypesButtons(Dictionary<GameDataType, List<KeyValuePair<int, int>>> itemsList)
    {
        // удаляем старые кнопки            
        foreach (var button in _buttonsList)
        {
            Object.Destroy(button.gameObject);
        }
        _buttonsList.Clear();

        //создаем новые кнопки
        foreach (var kvp in itemsList)
        {
            // All is skipped here and added once after the loop, so it exists even when every
            // group is empty. Empty groups are logged and get no button.
            if (kvp.Key == GameDataType.All) continue;

            if (kvp.Value.Count == 0)
            {
                Debug.LogError("GameDataTupe " + kvp.Key + " is empty");
                continue;
            }
            CreateButton(kvp.Key);
        }

        CreateButton(GameDataType.All);

        SortButtonsByStockItemType();
        UIGrid.Reposition();
    }

    /// <summary>
    /// Создает кнопку типа айтема
    /// </summary>
    private void CreateButton(GameDataType itemType)
    {
        // The clone is parented under this grid and given the template's scale.
        var temp = Instantiate(ButtonTemplate.gameObject);
        temp.transform.parent = transform;
        temp.transform.localScale = ButtonTemplate.transform.localScale;

        var chooseButton = temp.GetComponent<StockChooseItemTypeBtn>();
        chooseButton.InitButton(itemType);
        _buttonsList.Add(chooseButton);        
    }

    /// <summary>
    /// Returns the first button of that type, or null when none exists.
    /// </summary>
    public StockChooseItemTypeBtn GetButton(GameDataType itemType)
    {
        return _buttonsList.FirstOrDefault(obj => obj.StockItemType.Equals(itemType));
    }

    public StockChooseItemTypeBtn GetFirstButton()
    {
        return _buttonsList.FirstOrDefault();
    }

    /// <summary>
    /// Сортирует кнопки стока с приоритетом (указывается в StockWindow.ButtonTypesOrder)
    /// </summary>
    private void SortButtonsByStockItemType()
    {
        StockChooseItemTypeBtn temp;
        var buttonTypesOrder = StockWindow.ButtonTypesOrder;
        // Stable bubble sort by priority value: neighbours swap only when strictly smaller, so
        // equal priorities keep insertion order. A type missing from ButtonTypesOrder gets 0 from
        // TryGetValue and sorts with the lowest values.
        for (int i = 0; i < _buttonsList.Count; i++)
        {
            for (int j = _buttonsList.Count - 1; j > i; j--)
            {
                int buttonJType;
                buttonTypesOrder.TryGetValue(_buttonsList[j].StockItemType, out buttonJType);

                int buttonPrevJType;
                buttonTypesOrder.TryGetValue(_buttonsList[j - 1].StockItemType, out buttonPrevJType);

                if (buttonJType < buttonPrevJType)
                {
                    temp = _buttonsList[j];
                    _buttonsList[j] = _buttonsList[j - 1];
                    _buttonsList[j - 1] = temp;
                }
            }
        }
        // Sibling order is matched to the sorted list so the hierarchy follows it before
        // UIGrid.Reposition runs.
        for (int i = 0; i < _buttonsList.Count; i++)
            _buttonsList[i].transform.SetSiblingIndex(i);
    }
}
