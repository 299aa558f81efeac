/// <summary>
/// Класс для окна, когда нет интернета
/// </summary>
using System.Collections;
using UnityEngine;

#region No Internet window
public class NoInternetWindow : Window
{
    #region Поля, которые выставляются по ссылкам из префаба
    [SerializeField]
    private UILabel message;
    [SerializeField]
    private UILabel updateLabel;
    #endregion // Поля, которые выставляются по ссылкам из префаба
    #region Инициализация и обработка локализуемого окна
    void Start()
    {
        updateLabel.text = Lang.localeDictionary["flash:1494577408151"];
        message.text = Lang.localeDictionary["flash:1494577470863"];

        // A successful server time sync closes this window by itself; the handler is removed in
        // OnDestroy so it is not called on a destroyed object.
        UnixTime.OnServerTimeSync += OnSync;
    }


    void OnDestroy()
    {
        UnixTime.OnServerTimeSync -= OnSync;
    }

    void OnSync()
    {
        CloseWindow();
    }
    #endregion // Инициализация и обработка локализуемого окна

    #region Кнопки и их обработка
    /// <summary>
    /// При нажатии на кнопку повторной проверки интернет подключения зовётся эта функции
    /// Запускается таймер, чтобы чуток подождать
    /// </summary>
    public void CheckInternet()
    {
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlaySingle("Click");
        // The window closes first, and the check runs 0.5 s later through InvokeProxy.
        CloseWindow();
        // The closed window runs no coroutine: the clock that is checked waits instead.
        InvokeProxy.Invoke(UnixTime.instance, WaitCheckInternet, 0.5f); 
    }
    private void WaitCheckInternet()
    {
        bool isServerDateSync = UnixTime.instance.CheckServerTimeWebRequest();
        
        //ВОССТАНОВЛЕН ИНТЕРНЕТ
        if (Application.loadedLevelName == "PreGameScene" && isServerDateSync)
        {
            // Stops any loading still running before Initialize starts again, so bundles are not
            // loaded twice.
            AssetBundleLoader.instance.StopAllCoroutines(); //что бы не было двойных загрузок
            AssetBundleLoader.instance.StartCoroutine(AssetBundleLoader.instance.Initialize());
        }
    }
    #endregion // Кнопки и их обработка
    #region Открытие и закрытие окна
    /// <summary>
    /// Открываем и закрываем окно
    /// </summary>
    public override void OpenWindow(int id, Hashtable contentParams = null)
    {
        base.OpenWindow(id, null);
        //Если не игровое окно - закрываем
        if (Application.loadedLevelName != "PreGameScene")
        {
            if (WaitToLoadWindow.instance != null)
            {
                WaitToLoadWindow.instance.CloseWindow();
            }
        }
    }
    public override void CloseWindow(bool CascadeClose = false)
    {
        base.CloseWindow(CascadeClose);
    }
    #endregion // Открытие и закрытие окна
}
#endregion // No Internet window
