using System.Collections;
using UnityEngine;

/// <summary>
/// Floating text over the island (a spent boost, a reward, a closed zone): it appears beside its
/// target, rises if asked, fades out and removes itself.
/// </summary>
public class HUDText : MonoBehaviour
{
    private const float LifeTime = 1.5f;
    private const float RiseSpeed = 0.6f;
    private const float DefaultSize = 0.04f;

    private bool moveUp;
    private float passedTime;
    private TextMesh textMesh;
    private SpriteRenderer attachedSprite;

    /// <summary>
    /// Creates the text at the target's position plus offset, not parented to the target, so it
    /// stays where it appeared when the target moves or is removed.
    /// </summary>
    public static GameObject CreateTextUnparent(string text, int sortingOrder, Vector3 offset, Transform target, bool moveUp = false)
    {
        var go = new GameObject("HUDText");
        go.transform.position = (target != null ? target.position : Vector3.zero) + offset;
        go.transform.localScale = Vector3.one * DefaultSize;

        TextMesh textMesh = go.AddComponent<TextMesh>();
        textMesh.text = text;

        MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
            meshRenderer = go.AddComponent<MeshRenderer>();
        meshRenderer.sortingOrder = sortingOrder;

        HUDText hud = go.AddComponent<HUDText>();
        hud.textMesh = textMesh;
        hud.moveUp = moveUp;
        return go;
    }

    /// <summary>
    /// size is the world height of one text unit.
    /// </summary>
    public static void SetTextParams(GameObject go, Color color, float size = DefaultSize)
    {
        TextMesh textMesh = go.GetComponent<TextMesh>();
        if (textMesh != null)
            textMesh.color = color;
        go.transform.localScale = Vector3.one * size;
    }

    /// <summary>
    /// Puts the material's icon after the text, e.g. "-3" followed by the seed it cost.
    /// </summary>
    public static void AttachSprite(GameObject go, int sid, Vector2 scale)
    {
        var icon = new GameObject("Icon");
        icon.transform.parent = go.transform;
        icon.transform.localPosition = new Vector3(TextWidth(go) + 0.5f, 0f, 0f);
        icon.transform.localScale = new Vector3(scale.x / go.transform.localScale.x, scale.y / go.transform.localScale.y, 1f);

        SpriteRenderer spriteRenderer = icon.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = SpriteManager.instance.GetSprite(sid);
        MeshRenderer textRenderer = go.GetComponent<MeshRenderer>();
        if (textRenderer != null)
            spriteRenderer.sortingOrder = textRenderer.sortingOrder;

        HUDText hud = go.GetComponent<HUDText>();
        if (hud != null)
            hud.attachedSprite = spriteRenderer;
    }

    /// <summary>
    /// After delay seconds, a rising text at the position, parented to the interface object it
    /// belongs to.
    /// </summary>
    public static IEnumerator PutTextOnGUIFlyUp(string text, Transform parent, Vector3 position, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        if (parent == null)
            yield break;

        GameObject go = CreateTextUnparent(text, 0, Vector3.zero, null, true);
        go.transform.parent = parent;
        go.transform.position = position;
    }

    private static float TextWidth(GameObject go)
    {
        TextMesh textMesh = go.GetComponent<TextMesh>();
        return textMesh != null && textMesh.text != null ? textMesh.text.Length * 0.5f : 0f;
    }

    private void Update()
    {
        passedTime += Time.deltaTime;

        if (moveUp)
            transform.position += Vector3.up * (RiseSpeed * Time.deltaTime);

        // Fades over the second half of its life.
        float alpha = Mathf.Clamp01(2f * (1f - passedTime / LifeTime));
        if (textMesh != null)
        {
            Color color = textMesh.color;
            color.a = alpha;
            textMesh.color = color;
        }
        if (attachedSprite != null)
        {
            Color color = attachedSprite.color;
            color.a = alpha;
            attachedSprite.color = color;
        }

        if (passedTime >= LifeTime)
            Destroy(gameObject);
    }
}
