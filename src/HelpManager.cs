/*
 * Keeps HelpBuffer holding the material the player still needs help with. After Initialize, a
 * failed Helper search in the treasure-island world stores its sid and lights the home button,
 * while any other result clears the buffer. TravelHelp arms two one-shot handlers, and whichever
 * fires first removes both. A load of the expected territory then stores the material sid, while
 * any window close clears it.
 */
using GameDataModel;
using UnityEngine;

public class HelpManager
{
    private static HelpManager _instance;
    private HelpManager() { }
    public static HelpManager Instance {
        get {
            if (_instance == null) {
                _instance = new HelpManager();
            }
            return _instance;
        }
    }
    private string tempTerrSid;
    private string tempMatSid;
    public FingerSlideTipController fingerSlideTip;

    /// <summary>
    /// Each call adds another subscription, so calling it twice would run helpHandle twice per
    /// event.
    /// </summary>
    public void Initialize()
    {
        Helper.DoubleHelpEvent += helpHandle;
    }
    public void TravelHelp(string terr_sid, string item_sid)
    {
        Window.OnCloseWindow += handleCloseTravel;
        TravelManager.OnTerritoryLoad += territoryLoad;
        tempTerrSid = terr_sid;
        tempMatSid = item_sid;
    }
    private void territoryLoad(string terr_sid)
    {
        Window.OnCloseWindow -= handleCloseTravel;
        TravelManager.OnTerritoryLoad -= territoryLoad;
        if (terr_sid == tempTerrSid)
        {
            HelpBuffer.Instance.Sid = tempMatSid;
        }

    }
    private void handleCloseTravel(Window wnd, bool CascadeClose)
    {
        Window.OnCloseWindow -= handleCloseTravel;
        TravelManager.OnTerritoryLoad -= territoryLoad;
        HelpBuffer.Instance.Clear();
    }
    private void helpHandle(int sid, bool succeed)
    {
        if (succeed) return;


        if (WorldManager.instance.IsTreasureIslandWorld)
        {
            HelpBuffer.Instance.Sid = sid.ToString();
            TopPanelBridge.UIPanel.HomeButtonLightning(true);
        }
        else
        {
            HelpBuffer.Instance.Clear();
        }
    }
}
