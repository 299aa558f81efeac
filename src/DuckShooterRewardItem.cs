/*
 * Drives one numbered star button in the reward window. The label shows the zero-based id plus
 * one. A click passes the id back through the stored callback. Star sprite, highlight tint and
 * glow are set from outside and reset when the object is disabled.
 */
using System;
using UnityEngine;

public class DuckShooterRewardItem : MonoBehaviour
{
    private const string STAR_ACTIVE = "StarIco";
    private const string STAR_UNACTIVE = "StarIco2";

    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UISprite sprite;
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private GameObject glow;

    public int id;
    private Action<int> callBack;

    /// <summary>
    /// Each call appends another onClick delegate to the button.
    /// </summary>
    public void Initialization(int id, Action<int> callBack)
    {
        this.id = id;
        this.callBack = callBack;
        // Display number is one-based: id 0 shows "1".
        var newId = id + 1;
        label.text = newId.ToString();
        button.onClick.Add(new EventDelegate(CallBack));
    }

    private void CallBack()
    {
        callBack(id);
    }

    public void Delete()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void UpdateStar(bool isActive)
    {
        gameObject.transform.localScale = Vector3.one;
        sprite.spriteName = isActive ? STAR_ACTIVE : STAR_UNACTIVE;
    }

    /// <summary>
    /// Marks a reached reward by turning on the glow and tinting the star.
    /// </summary>
    public void UpdateLastStar()
    {
        NGUITools.SetActive(glow, true);
        sprite.color = Colors.HexToColor("FFB700FF");
    }

    /// <summary>
    /// Undoes UpdateLastStar and resets the scale, so a disabled item, for example one hidden by
    /// Delete, comes back plain.
    /// </summary>
    private void OnDisable()
    {
        gameObject.transform.localScale = Vector3.one;
        NGUITools.SetActive(glow, false);
        sprite.color = Colors.HexToColor("FFFFFFFF");
    }
}
