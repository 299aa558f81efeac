/*
 * A popup that scales in from zero when opened and closes on a click or on a drag longer than a
 * screen-relative distance.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;
using Object = System.Object;
using Random = System.Random;

public class StorehouseWindow : Window
{
    public UI2DSprite unitSprite;
    public UILabel levelLabel;
    public GameObject buttonUpgrade;
    public UILabel productUnitName;
    public UISprite progressBar;
    public UILabel progressLabel;
    public Vector2 delta;
    public UILabel upgradeLabel;
    public GameObject upgradeButtonParticles;
    
    public void Initialization(JsonData data, bool needButonShine = false)
    {       
    }
    
    public void CancelClick()
    {
        NGUITools.SetActive(gameObject, false);
    }
    
    void Start()
    {
        // Turns delta from screen fractions into pixels; for example, 0.1 on a 1920-wide screen
        // gives 192.
        delta.x *= Screen.width;
        delta.y *= Screen.height;
    }
    
    void OnDrag(Vector2 delta)
    {
        // The parameter hides the field, hence this.delta. The window closes once the touch's
        // total drag on either axis reaches the threshold.
        Vector2 A = new Vector2(System.Math.Abs(UICamera.currentTouch.totalDelta.x) - this.delta.x, System.Math.Abs(UICamera.currentTouch.totalDelta.y) - this.delta.y); 
        if (A.x >= 0 || A.y >= 0)
        {
            CloseWindow();
        }
    }

    void OnClick()
    {
        CloseWindow();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        // contentParams must not be null and must hold "data". "needButtonShine", when present,
        // must be a bool.
        if (contentParams.ContainsKey("needButtonShine"))
            Initialization(contentParams["data"] as JsonData, (bool) contentParams["needButtonShine"]);
        else
            Initialization(contentParams["data"] as JsonData, false);
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f));
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
        // Restores full scale when the window closes before the scale-in tween has finished.
        if (transform.localScale.x < 1)
            transform.localScale = Vector3.one;
    }
}
