/*
 * Times a tip window for one unit. Initialize stores the duration, fills in the text and listens
 * for the tip's destroy event. Each frame, Update reports DialogSpawn through position until the
 * time runs out, then asks the tip to close. The tip's destroy event clears IsInited and hands
 * this box to released. Both callbacks must be assigned before Initialize, since they are invoked
 * without null checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitDialogBox : MonoBehaviour
{
    public Vector3 DialogSpawn;

    public GameObject DialogPrefab;

    public System.Action<UnitDialogBox> released;

    public System.Action<UnitDialogBox, Vector3> position;

    [HideInInspector]
    public bool IsInited;

    UnitTipWindow tipWnd;

    private bool isOn;

    private float time = 3.0f;

    public virtual void Initialize(GameObject obj, string text, float time = 3.0f)
    {
        this.time = time;
        IsInited = true;
        position(this, transform.position);
        tipWnd = obj.GetComponentInChildren<UnitTipWindow>();
        tipWnd.SetText(text);
        tipWnd.DestroyEvent += destroyHandle;
        isOn = true;
    }

    private IEnumerator update()
    {
        Debug.Log("t " + time);
        while (time > 0)
        {
            Debug.Log("d " + Time.deltaTime);
            time -= Time.deltaTime;
            Vector3 pos = DialogSpawn;
            Debug.Log(pos);
            position(this, pos);
            yield return null;
        }
        tipWnd.StartKill();
    }

    public void Update()
    {
        if (!isOn)
            return;

        if (time > 0)
        {
            time -= Time.deltaTime;
            Vector3 pos = DialogSpawn;
            position(this, pos);
        }
        else
        {
            isOn = false;
            // isOn is cleared first, so StartKill is requested only once.
            tipWnd.StartKill();
        }
    }

    public void KillDialogManually()
    {
        if(tipWnd != null)
            tipWnd.StartKill();
    }

    void destroyHandle(object sender, System.EventArgs e)
    {
        kill();
    }

    private void kill()
    {
        IsInited = false;
        released(this);
    }
}
