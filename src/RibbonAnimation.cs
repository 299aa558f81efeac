/*
 * Loops a ribbon sprite through the frames "Frame1" to "Frame12", one every 0.1 seconds while the
 * component is enabled, and sets the ribbon's localized caption once.
 */
using System.Collections;
using UnityEngine;

public class RibbonAnimation : MonoBehaviour
{
    [SerializeField] private UILabel ribbonLabel;
    [SerializeField] private UISprite ribbonSprite;

    private float waitTime = 0.1f;
    /// <summary>
    /// Kept across disable and enable, so the loop resumes from the last frame instead of
    /// restarting.
    /// </summary>
    private int frame = 1;

    private void OnEnable()
    {
        // Started by name so that OnDisable can stop it by name.
        StartCoroutine("RibbonAnim");
    }

    private void Start()
    {
        ribbonLabel.text = Lang.localeDictionary["flash:1507732821170"];
    }

    private IEnumerator RibbonAnim()
    {
        while (enabled)
        {
            yield return new WaitForSeconds(waitTime);
            ribbonSprite.spriteName = "Frame" + frame.ToString();
            frame++;
            if (frame > 12)
            {
                frame = 1;
            }
        }
    }

    private void OnDisable()
    {
        StopCoroutine("RibbonAnim");
    }
}
