/*
 * Contract for the main interface panel: hands out its top panel, sales presenter, purchase tip,
 * bottom buttons and stop button, maps item sids to world and pixel positions, and updates
 * counters, visibility and worker text. FillPositions returns an IEnumerator, so it can run as a
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public interface UserInterfacePanel
{

    GameObject GetTopPanelGameObject();

    SalesPresenter GetSalesPresenter();

    PurchaseTip GetPurchaseTip();

    Vector3 GetPosition(int sid);

    Vector3 GetPixelPosition(int sid);

    GameObject[] GetBottomGroupObjectsList();

    GameObject GetStopButton();

    void RemoveStockBuildingsCounter();

    void CheckCollectionsCounter(int count);

    void HomeButtonLightning(bool isLightning);

    void Show(bool isVisible);

    IEnumerator FillPositions();

    void Refresh();

    void SetActiveStopButton(bool isActive);

    void SetWorkersCount(string text);
}
