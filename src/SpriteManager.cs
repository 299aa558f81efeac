/*
 * Indexes the inspector-assigned material and shop sprites by sprite name, and resolves an item
 * sid to a sprite through its preview name in storage or materials game data. LoadGameData must
 * run once before the lookups: it loads both data models and fills the two dictionaries. The
 * static helpers resize NGUI sprites to fit a bounding box using the widget's aspect-ratio modes.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteManager : MonoBehaviour, IStartManager
{
    private static SpriteManager _instance;
    [SerializeField]
    private List<Sprite> materialsSprites;
    [SerializeField]
    private List<Sprite> shopSprites;
    [SerializeField]
    private List<Sprite> territoriesSprites;

    private GameDataModel.StorageDataModel storageData;
    private GameDataModel.MaterialsDataModel materialData;

    public Sprite arrowSprite;

    /// <summary>
    /// Keyed by Sprite.name. LoadGameData adds without clearing, so calling it twice throws on the
    /// first duplicate key.
    /// </summary>
    public Dictionary<string, Sprite> materials = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> shop = new Dictionary<string, Sprite>();

    public static SpriteManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SpriteManager>();
            }
            return _instance;
        }
    }

    public void LoadGameData()
    {
        storageData = GameData.GetModel<GameDataModel.StorageDataModel>();
        materialData = GameData.GetModel<GameDataModel.MaterialsDataModel>();

        foreach (var item in materialsSprites)
        {
            materials.Add(item.name, item);
        }
        foreach (var item in shopSprites)
        {
            shop.Add(item.name, item);
        }
    }

    public Sprite GetMaterialSpriteByName(string preview)
    {
        if (materials.ContainsKey(preview))
        {
            return materials[preview];
        }
        return null;
    }

    public Sprite GetShopSpriteByName(string preview)
    {
        if (shop.ContainsKey(preview))
        {
            return shop[preview];
        }
        return null;
    }

    /// <summary>
    /// Takes the storage preview first and the material preview when that is empty. If either
    /// lookup throws, "NO PREVIEW" is logged and the preview may stay empty.
    /// </summary>
    public Sprite GetSprite(int sid)
    {
        string preview = string.Empty;
        try
        {
            preview = storageData.GetPreview(sid);
            if (preview == string.Empty)
            {
                preview = materialData.GetMaterial(sid).Preview;
            }
        }
        catch
        {
            Debug.LogWarning("NO PREVIEW");
        }

        try
        {
            // Shop sprites win over material sprites with the same name. A null preview makes
            // ContainsKey throw, which is logged with the sid and returns null.
            if (shop.ContainsKey(preview))
            {
                return shop[preview];
            }
            else if (materials.ContainsKey(preview))
            {
                return materials[preview];
            }
            else
            {
                return null;
            }
        }
        catch
        {
            Debug.Log(sid);
        }
        return null;
    }

    /// <summary>
    /// Starts from the native pixel size. It rescales only when a side exceeds its bound or both
    /// sides are below their bounds, fitting the tighter bound first and switching to the other if
    /// that side still overflows. The 10 passed for the free side is overridden by the aspect mode.
    /// Example with bounds 100×50: 200×100 becomes 100×50, 80×40 grows to 100×50, and 100×30 is
    /// left alone.
    /// </summary>
    public static void MakeSpritePerfect(UIBasicSprite spriteToRemake, int maxWidth = 10, int maxHeight = 10)
    {
        spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        spriteToRemake.MakePixelPerfect();
        if (spriteToRemake.height > maxHeight || spriteToRemake.width > maxWidth || (spriteToRemake.height < maxHeight && spriteToRemake.width < maxWidth))
        {
            if (maxHeight < maxWidth)
            {
                spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                spriteToRemake.SetDimensions(10, maxHeight);
                if (spriteToRemake.width > maxWidth)
                {
                    spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                    spriteToRemake.SetDimensions(maxWidth, 10);
                }
            }
            else
            {
                spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                spriteToRemake.SetDimensions(maxWidth, 10);
                if (spriteToRemake.height > maxHeight)
                {
                    spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                    spriteToRemake.SetDimensions(10, maxHeight);
                }
            }
        }
    }

    /// <summary>
    /// Always scales so the longer native side equals its bound, even if the other side then
    /// exceeds its own. Example: native 30×60 with bounds 100×40 becomes 20×40.
    /// </summary>
    public static void MakeSpritePerfectBigger(UIBasicSprite spriteToRemake, int maxWidth = 10, int maxHeight = 10)
    {
        spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        spriteToRemake.MakePixelPerfect();
        if (spriteToRemake.height > spriteToRemake.width)
        {
            spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            spriteToRemake.SetDimensions(10, maxHeight);
        }
        else
        {
            spriteToRemake.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            spriteToRemake.SetDimensions(maxWidth, 10);
        }
    }
}
