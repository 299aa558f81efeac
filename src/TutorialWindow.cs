using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
/// <summary>
/// Окошко туториала с псевдодиалогом или анимацией падения самолета.
/// </summary>
public class TutorialWindow : Window
{
    /// <summary>
    /// Seconds after opening a dialog variant before the window queue is cleared.
    /// </summary>
    public float _waitTime = 3.3f;

    /// <summary>
    /// Лэйбл, на который нужно нажать.
    /// </summary>
    [SerializeField]
    private UILabel tutorialTapText;

    /// <summary>
    /// Облака.
    /// </summary>
    [SerializeField]
    private TweenAlpha[] tweenClouds;

    /// <summary>
    /// Бэк на весь экран, чтобы не мешал нажиматься на объекты.
    /// </summary>
    [SerializeField]
    private GameObject tapBack;

    /// <summary>
    /// Вариационный объект - аниме с падением самолета.
    /// </summary>
    [SerializeField]
    private GameObject crashAnimVariant;

    /// <summary>
    /// Вариационный объект - окно диалога
    /// </summary>
    [SerializeField]
    private GameObject dialogBoxVariant;

    private JsonData questData;

    /// <summary>
    /// Инициализируем окно туториала.
    /// </summary>
    private void InitializeWindow(int questId, bool skipEnabled = true)
    {
        // -1 selects the plane-crash animation; every other id shows the dialog variant.
        if (questId == -1)
        {
            // Запускаем анимацию крашеного самолета.
            NGUITools.SetActive(crashAnimVariant, true);
            NGUITools.SetActive(dialogBoxVariant, false);
            // The crash variant closes itself after 5 seconds, so it needs no tap back.
            StartCoroutine(CrashAnimation());
            NGUITools.SetActive(tapBack, false);
            tutorialTapText.text = string.Empty;
        }
        else
        {
            NGUITools.SetActive(tapBack, true);
            tutorialTapText.text = Lang.localeDictionary["flash:1479833403394"];
            // Runs alongside any tap: the window queue is cleared after _waitTime seconds even if
            // the player never taps.
            StartCoroutine(WaitToCloseWindow());
            NGUITools.SetActive(dialogBoxVariant, skipEnabled);
            NGUITools.SetActive(crashAnimVariant, false);
            NGUITools.SetActive(tutorialTapText.parent.gameObject, skipEnabled);

            // Id 3 keeps the dialog but hides the tap back and clears the tap text, so taps reach
            // the objects underneath.
            if (questId == 3)
            {
                NGUITools.SetActive(tapBack, false);
                tutorialTapText.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Clouds fade in, hold for 4 seconds, fade out over 1.5 seconds, and the window closes at 5
    /// seconds, before the fade-out has finished.
    /// </summary>
    private IEnumerator CrashAnimation()
    {
        // Пускаем облака.
        StartCoroutine(FlyingClouds());
        yield return new WaitForSeconds(5);
        // Закрываем окно.
        CloseWindow();
    }

    private IEnumerator FlyingClouds()
    {
        foreach (TweenAlpha cloud in tweenClouds)
        {
            cloud.duration = 1.5f;
            NGUITools.SetActive(cloud.gameObject, true);
            // ResetToBeginning is needed so a second run starts from the tween's first alpha, not
            // the last one.
            cloud.ResetToBeginning();
            cloud.PlayForward();
        }

        yield return new WaitForSeconds(4);

        foreach (TweenAlpha cloud in tweenClouds)
        {
            cloud.duration = 1.5f;
            cloud.PlayReverse();
        }
    }

    private IEnumerator WaitToCloseWindow()
    {
        yield return new WaitForSeconds(_waitTime);
        WindowManager.instance.ClearQueue();
    }

    public override void OpenWindow(int id, Hashtable contentParams)
    {
        base.OpenWindow(id, null);
        // Always passes 0, so only the dialog branch is reached from here. contentParams must hold
        // a bool under "skipEnabled", or the cast throws.
        InitializeWindow(0, (bool)contentParams["skipEnabled"]);
    }

    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);

        // A scale below 1 means the window was closed mid-animation; the scale is restored to 1 so
        // the next open starts at full size.
        if (transform.localScale.x < 1f)
        {
            // Si usuario vió la animacion completa, 
            // escalamos la ventana nuevamente para evitar un error al abrir nuevamente esta ventana.
            transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
