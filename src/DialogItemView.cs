/*
 * Shows a dialog bubble's character icon and text, keeping the loaded sprite so it can be unloaded
 * later.
 */
using UnityEngine;

public class DialogItemView : MonoBehaviour
{
    [SerializeField]
    private Sprite loadedSprite;
    [SerializeField]
    private UI2DSprite characterIco;
    [SerializeField]
    private UILabel dialogTextLabel;

    public void SetCharacterIco(string characterSpriteName)
    {
        // Loads from Resources by the full path held in the DTO.
        loadedSprite = Resources.Load<Sprite>(characterSpriteName);
        characterIco.sprite2D = loadedSprite;
    }

    public void SetCharacterName(string characterName)
    { }

    public void SetDialogText(string dialogText)
    {
        dialogTextLabel.text = dialogText;
    }

    public void UnloadResources()
    {
        // Unloads only the last sprite loaded by SetCharacterIco.
        Resources.UnloadAsset(loadedSprite);
    }
}
