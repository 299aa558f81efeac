/*
 * Turns the horizontal position of the first visible pooled ShopItem into a scroll bar value
 * between a minimum and a maximum position. Start records the minimum, UpdatePoolScrollView the
 * maximum and CheckFirstVisiblePoolElement the current position. Update recomputes the value and
 * raises OnUpdateValue when that position moves.
 */
using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof (UINewPool))]
[RequireComponent(typeof (UIPanel))]
[RequireComponent(typeof (UIScrollView))]
public class UIPoolScrollBar : MonoBehaviour {

    public float ScrollBarValue;

    public float Offset_X;

    public event Action<float> OnUpdateValue;

    private UIPanel _uiPanel;
    private UIScrollView _uiScrollView;
    private UINewPool _objectsPool;
    
    private float _maximumPositionValue;

    private float _minimumPositionValue;

    private float _firstVisibleElementX;

    private float _lastFirstVisibleElementX;

    public UINewPool UIPool {
        get { return _objectsPool ?? (_objectsPool = GetComponent<UINewPool>()); }
    }

    public UIPanel UIPanel {
        get { return _uiPanel ?? (_uiPanel = GetComponent<UIPanel>()); }
    }

    public UIScrollView UiScrollView {
        get { return _uiScrollView ?? (_uiScrollView = GetComponent<UIScrollView>()); }
    }

    public void Start() {
        _minimumPositionValue =  UIPanel.clipOffset.x - Offset_X;
    }

    public void UpdatePoolScrollView(int elementsCount, int rowsCount, float cellWidth, int visibleElements) {
        // With 10 elements in 2 rows and cells 100 wide, ceil(5) - 3 = 2 columns, so the maximum
        // is 200 minus the clip softness and Offset_X.
        int columns = Mathf.CeilToInt((float) elementsCount/rowsCount) - 3;
        _maximumPositionValue = columns * cellWidth - UIPanel.clipSoftness.x  - Offset_X;
    }
    
    public void CheckFirstVisiblePoolElement() {
        var items = UIPool.GetPooledObjects<ShopItem>();
        var firstVisibleItem = items.FirstOrDefault(shopItem => shopItem.Visible);
        _firstVisibleElementX = UIPanel.transform.InverseTransformPoint(firstVisibleItem.transform.position).x;
    }

    public void Update () {
        // The 0.1 threshold raises the event only when the position changes, not on every frame.
        if (Mathf.Abs(_firstVisibleElementX - _lastFirstVisibleElementX) > .1f) {
            _lastFirstVisibleElementX = _firstVisibleElementX;
            UpdateScrollBar();
            if (OnUpdateValue != null) {
                OnUpdateValue(ScrollBarValue);
            }
        }
    }

    public void UpdateScrollBar() {
        var diff = Mathf.Abs(_firstVisibleElementX - _minimumPositionValue);
        // With a minimum of 0, a maximum of 200 and the first item at -50, the value is 50 / 200 =
        // 0.25.
        ScrollBarValue = diff/ Mathf.Abs((_maximumPositionValue - _minimumPositionValue));
    }

}
