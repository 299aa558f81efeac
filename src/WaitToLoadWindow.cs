/*
 * Waiting window whose cancel button appears only after 10 seconds; pressing it closes the window,
 * which hides the button again.
 */
using System.Collections;
using UnityEngine;

public class WaitToLoadWindow : Window
{
    private static WaitToLoadWindow _instance;

    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel cancelLabel;
    [SerializeField]
    private GameObject cancelButton;

    private readonly float _waitTime = 10f;
    
    private string temp = string.Empty;

    public static WaitToLoadWindow instance
    {
        get
        {
            // Found lazily on first access and cached; OnDestroy clears the cache so a later
            // window is looked up afresh.
            return _instance ?? (_instance = FindObjectOfType<WaitToLoadWindow>());
        }
    }

    private void Start()
    {
        title.text = Lang.localeDictionary[("flash:1482426331044")];
        cancelLabel.text = Lang.localeDictionary["flash:1396963190624"];
    }

    private void EnableCancelButton()
    {
        NGUITools.SetActive(cancelButton, true);
    }

    public void OnStopClick()
    {
        SoundManager.Instance.PlaySingle("Click");
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id);

        InvokeProxy.Invoke(this, EnableCancelButton, _waitTime);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        StopAllCoroutines();
        // Hidden on close so that the next opening waits the full 10 seconds before offering
        // cancel.
        NGUITools.SetActive(cancelButton, false);
        base.CloseWindow(CascadeClose);
    }

    private void OnDestroy()
    {
        _instance = null;
    }
}
