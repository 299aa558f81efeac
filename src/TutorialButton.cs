/*
 * Button used during the tutorial. 0.1 seconds after enable it clears the click flag and, in the
 * teach phase, shows a help arrow on top or to the left. The first click hides the arrow, plays a
 * sound, raises the static click event, clears the window queue and ignores later clicks.
 */
using UnityEngine;

/// <summary>
/// API кнопки туториала
/// Включает и выключает стрелку подсказывающую юзеру куда нужно тыкать
/// Актилирует событие нажатия на кнопку
/// </summary>
public class TutorialButton : MonoBehaviour {

    public static event System.Action OnTutorialButtonClicked;

    [SerializeField] private bool arrowOnTop;
    [SerializeField] private GameObject helpArrow;

    private Tip arrw_tip;
    private bool wasClicked;

    public void TutorialButtonClicked()
    {
        if (wasClicked)
            return;

        HideArrow();

        SoundManager.Instance.PlaySingle("Click");

        // PutButton only hides the arrow and plays the sound; wasClicked stays false, so it can be
        // pressed again.
        if (gameObject.name == "PutButton")
            return;

        if (OnTutorialButtonClicked != null)
            OnTutorialButtonClicked();
  
        WindowManager.instance.ClearQueue();

        wasClicked = true;
    }

    /// <summary>
    /// The delay lets the world's teach phase settle before the arrow check runs.
    /// </summary>
    private void OnEnable() => InvokeProxy.Invoke(this, CheckButton, 0.1f);
    
    private void CheckButton()
    {
        wasClicked = false;

        if (!WorldManager.instance.IsTeachPhase)
            return;
            
        if (helpArrow == null)
            return;

        ShowArrow();
    }

    private void ShowArrow()
    {
        if (arrowOnTop)
            arrw_tip = Tip.PutTipUI(gameObject, helpArrow, "parSize", new Vector2(200, 65), "dir", ArrowUITip.Direction.Top);
        else
            arrw_tip = Tip.PutTipUI(gameObject, helpArrow, "parSize", new Vector2(100, 65), "dir", ArrowUITip.Direction.Left);
    }

    private void HideArrow()
    {
        if (arrw_tip != null && arrw_tip.gameObject != null)
            Destroy(arrw_tip.gameObject);
    }
}
