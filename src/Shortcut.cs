/*
 * Runs Android-side first-run handling through Java classes loaded with AndroidJavaClass. Init
 * asks the first-run class whether this is the first launch. If it is, Init invokes onFirstRun and
 * passes a title and a description to the shortcut class's "preCreateShortcut", both chosen by the
 * device's system language. On every run it then calls "test". Each of the three static calls is
 * wrapped in try/catch, and any exception is stored as text in a local variable rather than
 * rethrown.
 */
using UnityEngine;
using System;

public class Shortcut
{
    /// <summary>
    /// Static, so handlers must be attached before Init runs to be called on first launch.
    /// </summary>
    public static Action onFirstRun;
    private const string classShortCut = "com.example.pc.shortcut.Shortcut";
    private const string classFirsRunApp = "com.example.pc.firstrunapp.FirstRunApp";

    public static void Init()
    {
        // These constructors are outside the try blocks, so any exception they raise reaches the
        // caller of Init.
        AndroidJavaClass AJShortCut = new AndroidJavaClass(classShortCut);
        AndroidJavaClass AJFirstRunApp = new AndroidJavaClass(classFirsRunApp);

        bool isFirst = false;
        string testString = string.Empty;
        try
        {
            // If this call throws, isFirst stays false and the shortcut step is skipped.
            isFirst = AJFirstRunApp.CallStatic<bool>("isFirstRun");
        }
        catch(Exception e)
        {
            testString = e.ToString();
        }

        if (isFirst)
        {
            // Runs before the shortcut call, so it fires even if that call later fails.
            if (onFirstRun != null)
                onFirstRun();

            try
            {
                // Both properties read Application.systemLanguage on each access.
                string title = TITLE;
                string descr = DESCRIPTION;
                testString = AJShortCut.CallStatic<string>("preCreateShortcut", title, descr);
            }
            catch (Exception e)
            {
                testString = e.ToString();
            }
        }

        try
        {
            // Runs on every Init, whether or not this is the first launch.
            testString = AJShortCut.CallStatic<string>("test");
        }
        catch (Exception e)
        {
            testString = e.ToString();
        }
    }

    /// <summary>
    /// Covers nine languages; any other system language, such as Japanese, falls to the default
    /// branch and gets the English title. Every branch assigns, so the returned text always comes
    /// from the static fields below.
    /// </summary>
    public static string TITLE
    {
        get
        {
            string title = "Create icon on home screen";
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    title = TITLE_EN;
                    break;
                case SystemLanguage.Russian:
                    title = TITLE_RU;
                    break;
                case SystemLanguage.German:
                    title = TITLE_DE;
                    break;
                case SystemLanguage.Spanish:
                    title = TITLE_ES;
                    break;
                case SystemLanguage.French:
                    title = TITLE_FR;
                    break;
                case SystemLanguage.Italian:
                    title = TITLE_IT;
                    break;
                case SystemLanguage.Dutch:
                    title = TITLE_NL;
                    break;
                case SystemLanguage.Polish:
                    title = TITLE_PL;
                    break;
                case SystemLanguage.Portuguese:
                    title = TITLE_PT;
                    break;
                default:
                    title = TITLE_EN;
                    break;
            }
            return title;
        }
    }

    /// <summary>
    /// Mirrors TITLE with the same language list and English fallback, so a language added to one
    /// switch needs the same case here.
    /// </summary>
    public static string DESCRIPTION
    {
        get
        {
            string description = "Do you want install icon on home screen?";
            switch (Application.systemLanguage)
            {
                case SystemLanguage.English:
                    description = DESCR_EN;
                    break;
                case SystemLanguage.Russian:
                    description = DESCR_RU;
                    break;
                case SystemLanguage.German:
                    description = DESCR_DE;
                    break;
                case SystemLanguage.Spanish:
                    description = DESCR_ES;
                    break;
                case SystemLanguage.French:
                    description = DESCR_FR;
                    break;
                case SystemLanguage.Italian:
                    description = DESCR_IT;
                    break;
                case SystemLanguage.Dutch:
                    description = DESCR_NL;
                    break;
                case SystemLanguage.Polish:
                    description = DESCR_PL;
                    break;
                case SystemLanguage.Portuguese:
                    description = DESCR_PT;
                    break;
                default:
                    description = DESCR_EN;
                    break;
            }
            return description;
        }
    }

    /// <summary>
    /// Each language has a title and description pair read by the two getters; a new language needs
    /// a pair here plus a case in both switches.
    /// </summary>
    private static string TITLE_EN = "Creating an Icon on the Main Screen";
    private static string DESCR_EN = "Are you sure you want to create an icon on the Main screen?";

    private static string TITLE_RU = "Создание иконки на главном экране";
    private static string DESCR_RU = "Вы уверены, что хотите создать иконку на Главном экране?";

    private static string TITLE_DE = "Symbol auf dem Startbildschirm erstellen";
    private static string DESCR_DE = "Bist du sicher, dass du ein Symbol auf dem Startbildschirm erstellen möchtest?";

    private static string TITLE_ES = "Creando un Icono en la Pantalla principal";
    private static string DESCR_ES = "¿Está seguro de que desea crear un icono en la Pantalla principal?";

    private static string TITLE_FR = "Création de l'icône sur l'Ecran principal";
    private static string DESCR_FR = "Vous êtes sûr que vous voulez créer l'icône sur l'Ecran principal?";

    private static string TITLE_IT = "Creazione di un'icona sulla schermata Principale";
    private static string DESCR_IT = "Sei sicuro di voler creare un'icona nella schermata Principale?";

    private static string TITLE_NL = "Een pictogram maken op het Hoofdscherm";
    private static string DESCR_NL = "Weet je zeker dat je een pictogram wilt maken op het Hoofdscherm?";

    private static string TITLE_PL = "Stworzenie ikonki na Głównym ekranie";
    private static string DESCR_PL = "Jesteś pewny, że chcesz stworzyć ikonkę na Głównym ekranie?";

    private static string TITLE_PT = "Criando um ícone na tela inicial";
    private static string DESCR_PT = "Você tem a certeza que quer criar um ícone na Tela inicial?";
}
