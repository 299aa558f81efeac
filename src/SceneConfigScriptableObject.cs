/*
 * Asset holding a scene's name, ID and the shop item types it offers.
 */
using UnityEngine;

public class SceneConfigScriptableObject : ScriptableObject
{
    public string SceneName;
    public string SceneID;
    public ShopItemType[] ShopItemTypes;
    public bool ShowAllShopItems;
}
