/*
 * Shows one tooltip at a time for a game object. The ShowToolTipBy* methods turn a numeric sid
 * string into a title and description through Lang and GameData, then pass the text to
 * ShowToolTip. ShowToolTip replaces any current tooltip, gives it a 15-second lifetime, pins it to
 * the top-left or top-right screen corner depending on where the parent sits, and reparents it to
 * the UI root. HideToolTip and destroyHandler both clear the tip field and raise OnHide.
 */
using System;
using UnityEngine;

public class ToolTipManager : MonoBehaviour
{
    /// <summary>
    /// Viewport x threshold: a parent left of 40% of the screen width gets its tooltip in the
    /// top-right corner, otherwise top-left.
    /// </summary>
    private static float FingerScrenePoint = 0.4F;
    /// <summary>
    /// Set in Awake, so the last ToolTipManager to wake is the one reached through instance.
    /// </summary>
    public static ToolTipManager instance;
    
    public GameObject ToolTipWindow;
    public event Action OnHide;
    
    private ToolTipWindow tip;
    private float _showTime;
    /// <summary>
    /// Every ShowToolTip overwrites this with 15.
    /// </summary>
    public  float showTime
    {
        get { return _showTime; }
        set { _showTime = value; }
    }
    
    void Awake()
    {
        instance = this;
    }
    
    public void ShowToolTipBySid(GameObject parent, string sid, Vector2 parSize, Vector2 offset, bool flip = false, bool flipTop = false, int maxCharInLine = -1)
    {
        // int.Parse throws on a non-numeric sid, and this method has no try block around it.
        var sData = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(int.Parse(sid));
        var mData = GameData.GetModel<GameDataModel.MaterialsDataModel>().GetMaterial(int.Parse(sid));
        string toolTipText = Lang.GetTitle(int.Parse(sid)) + "\n";
        // Materials of type 4 get one fixed localized line instead of their own description.
        if (mData.Mtype == 4)
        {
            toolTipText += Lang.localeDictionary["flash:1544175290281"];//шмитки
        }
        else
        {
            toolTipText += Lang.GetDescription(int.Parse(sid));//описалка
        }
        ShowToolTip(parent, toolTipText, parSize, offset, flip, flipTop, maxCharInLine);
    }
    
    /// <summary>
    /// In-place Fisher–Yates shuffle: n walks down from the last index and swaps each slot with a
    /// random one at or below it. A list of 0 or 1 items is left as is.
    /// </summary>
    private void Shuffle(System.Collections.Generic.List<string> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            string value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    
    /// <summary>
    /// Builds the title, plus a newline and the description when needDescription is set; parse or
    /// lookup failures are logged, not thrown.
    /// </summary>
    public void ShowToolTipBySidAuto(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset, bool needDescription = true, int maxCharInLine = -1, bool needFliptop = false)
    {
        try
        {
			string toolTipText = Lang.GetTitle(int.Parse(sid));
			if(needDescription)
			{ 
				toolTipText += "\n";
				toolTipText += Lang.GetDescription(int.Parse(sid)); 
			}
			ShowToolTip(parent, toolTipText, parSize, offset, false, false, -1);
        }
        catch(Exception e)
        {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }
    
    
    
    public ToolTipWindow ShowToolTipMessage(GameObject globalParent, GameObject parent, string message, Vector2 parSize, Vector2 offset, bool flipSide = false, bool flipTop = false)
    {
        string toolTipText = message;
        // Shows the message as given and returns the window, or null if ShowToolTip declined or
        // failed.
        return ShowToolTip(parent, toolTipText, parSize, offset, true, false);
    }
    
    public void ShowToolTipBySidAutoTitle(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset)
    {
        try
        {
            var sData = GameData.GetModel<GameDataModel.StorageDataModel>().GetData(int.Parse(sid));
            string toolTipText = "  "+ Lang.GetTitle(int.Parse(sid))+" ";
            ShowToolTip(parent, toolTipText, parSize, offset, true, false);
        }
        catch (Exception e)
        {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }
    public void ShowToolTipBySidAutoDescription(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset)
    {
        try
        {
            string toolTipText = Lang.GetDescription(int.Parse(sid)); //описалка
            bool flipSide = true;
            bool flipTop = false;
            int maxCharInLine = 25;
            // An empty or null description shows nothing; otherwise maxCharInLine 25 is passed on.
            if (string.IsNullOrEmpty(toolTipText))
                return;
            ShowToolTip(parent, toolTipText, parSize, offset, flipSide, flipTop, maxCharInLine);
        }
        catch (Exception e)
        {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }
    
    /// <summary>
    /// Climbs the parent chain until it finds a UIPanel, returning null if it reaches a Window
    /// first; the object itself is checked before its parent.
    /// </summary>
    private UIPanel FindUIPanelInParents(GameObject go)
    {
        UIPanel comp = go.GetComponent<UIPanel>();
        if (comp != null)
            return comp;
        // Если не нашли UIPanel в корне, а текущий объект - Окно (child кинутый в свойстве RootPanel в WindowManager)
        // То возвращаем null
        if (go.GetComponent<Window>() != null)
            return null;
        return FindUIPanelInParents(go.transform.parent.gameObject);
    }
    
    /// <summary>
    /// Flips when no UIPanel is found above the parent, or when the parent's local x is positive.
    /// </summary>
    private bool IsNeedFlipSide(GameObject tipParent)
    {
        UIPanel panel = FindUIPanelInParents(tipParent);
        if (panel == null)
        {
            Debug.LogWarning("Не смог найти UIPanel в родительской цепочке");
            return true;
        }
        if (tipParent.transform.localPosition.x > 0)
            return true; //иначе надпись скроллится узким окном текста, а вёрстка знает нужную позицию
        return false;
    }
    
    public ToolTipWindow ShowToolTip(GameObject parent, string text, Vector2 parSize, Vector2 offset, bool flipSide = false, bool flipTop = false, int maxCharInLine = -1)
    {
        try
        {
            // Returns null and leaves the current tip alone when that tip's transform parent is
            // parent's transform.
            if (tip != null && tip.transform.parent == parent.transform)
                return null;
            // Any other tooltip is removed first, so only one exists at a time.
            HideToolTip();
            
            tip = NGUITools.AddChild(parent, ToolTipWindow).GetComponent<ToolTipWindow>();
            // задаем время жизни подсказки
            tip.lifeTime = showTime = 15.0f;
            tip.DestroyEvent += destroyHandler;


            if (maxCharInLine != -1)
                tip.maxCharInLine = maxCharInLine;
            tip.SetText(text);
            //проверка на право лево
            Vector3 showPoint = UICamera.mainCamera.WorldToViewportPoint(parent.transform.position);
            Vector3 upperPoint = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.05f, 0.95f, 0));
            Vector3 upperPointRight = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.95f, 0.95f, 0));
            if (showPoint.x < FingerScrenePoint)
            {
                //смотрим вправо
                tip.transform.position = upperPointRight;
                tip.transform.localPosition -= new Vector3(tip.background.width + tip.background.transform.localPosition.x, tip.labelText.height + tip.labelText.transform.localPosition.y, 0);
            }
            else
            {   //смотрим влево
                tip.transform.position = upperPoint; //новая точка
                tip.transform.localPosition -= new Vector3(0, tip.labelText.height + tip.labelText.transform.localPosition.y, 0);
                tip.background.flip = UIBasicSprite.Flip.Horizontally; // и разворачиваем
            }
            // Setting Transform.parent keeps the world position, so the tip stays where it was
            // placed while moving under the root.
            tip.transform.parent = NGUITools.GetRoot(tip.gameObject).transform;
            return tip;
        }
        catch(Exception e)
        {
            // A tip built before the failure is destroyed, and null is returned.
            if (tip != null)
                Destroy(tip.gameObject);
            Debug.LogError("ToolTipManager.ShowToolTip: " + e.Message);
            return null;
        }
    }
    
    public void HideToolTip()
    {
        if (tip != null)
        {
            // Unsubscribing before Destroy keeps destroyHandler from running for this tip, so
            // OnHide is raised only here.
            tip.DestroyEvent -= destroyHandler;
            Destroy(tip.gameObject);
            tip = null;
            if (OnHide != null)
                OnHide();
        }
    }
    
    private void destroyHandler(object sender, EventArgs e)
    {
        if (OnHide != null)
            OnHide();
        // tip is cleared here when the tooltip destroys itself; HideToolTip clears it directly.
        tip = null;
    }
}
