using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the speech bubbles of tutorial characters. Each bubble follows its UnitDialogBox and is
/// removed when the box releases it; the tutorial window opened with it lets the player tap on.
/// </summary>
public class TalkDialogManager : MonoBehaviour
{
    public static TalkDialogManager Instance { get; private set; }

    private readonly Dictionary<UnitDialogBox, GameObject> dialogs = new Dictionary<UnitDialogBox, GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void ShowDialog(string message, UnitDialogBox box, float time, bool skipEnabled)
    {
        if (box == null)
            return;

        // A box shows one bubble at a time.
        if (dialogs.ContainsKey(box))
            release(box);

        GameObject prefab = box.DialogPrefab != null ? box.DialogPrefab : PrefabsManager.instance.dialogBox;
        if (prefab == null)
        {
            Debug.LogWarning("TalkDialogManager: no dialog prefab for " + box.name);
            return;
        }

        GameObject dialog = Instantiate(prefab, box.transform.position, Quaternion.identity);
        dialogs.Add(box, dialog);

        box.released = release;
        box.position = SetDialogPosition;
        box.Initialize(dialog, message, time);

        WindowManager.instance.AddWindowToQueue(WindowUtility.tutorialWindow, WindowPriority.OverOtherWindows,
            new Hashtable { { "skipEnabled", skipEnabled } });
    }

    /// <summary>
    /// Removes the box's bubble; a box that shows none is left alone.
    /// </summary>
    public void release(UnitDialogBox box)
    {
        GameObject dialog;
        if (box == null || !dialogs.TryGetValue(box, out dialog))
            return;

        dialogs.Remove(box);
        if (dialog != null)
            Destroy(dialog);
    }

    private void SetDialogPosition(UnitDialogBox box, Vector3 position)
    {
        GameObject dialog;
        if (dialogs.TryGetValue(box, out dialog) && dialog != null)
            dialog.transform.position = position;
    }
}
