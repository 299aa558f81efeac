/*
 * Anchors the stock sprite to stockAnchor with the inspector's left and right offsets, and hides
 * removeShop on Awake.
 */
using UnityEngine;

public class ExpeditionCustomizationUI : MonoBehaviour
{
    public GameObject removeShop;
    public UISprite stock;
    public GameObject stockAnchor;
    public int stockRight;
    public int stockLeft;
    public GameObject[] ListToRemove;

    void Awake()
    {
        stock.SetAnchor(stockAnchor);
        stock.rightAnchor.absolute = stockRight;
        stock.leftAnchor.absolute = stockLeft;
        NGUITools.SetActive(removeShop,false);
    }

    void Start()
    {
    }
}
