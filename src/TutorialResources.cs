using UnityEngine;

/// <summary>
/// Ресурсы для Туториала в единном месте
/// Базо с префабами туториала
/// </summary>
public class TutorialResources : MonoBehaviour
{
    private static TutorialResources _instance;

    /// <summary>
    /// Lazy lookup, cached once found. It is null while no instance exists in the scene.
    /// </summary>
    public static TutorialResources instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<TutorialResources>();
            return _instance;
        }
    }

    public Sprite arrowSprite;
    public GameObject tutorialFinger;
    public GameObject uiTutorialFinger;
    public GameObject uiArrow;
    public Material outlineMaterial;
    public GameObject placeCircle;

    /// <summary>
    /// Тутор логика, призванная исключить множество префабов под героев
    /// По сути избыточнна и можно без проблем вернуть 2 префаба
    /// </summary>
    public GameObject tutorialHero
    {
        // Female gets the girl prefab and any other view the boy prefab. The prefab is loaded from
        // Resources on every get, and null comes back when it is missing.
        get
        {
            if (SceneGameData.instance.HeroView == HeroView.Female)
                return LoadGOFromResource("TutorialGirl");
            else
                return LoadGOFromResource("TutorialBoy");
        }
    }

    public GameObject tutorialHero2
    {
        // Same rule as tutorialHero, using the second pair of prefabs.
        get
        {
            if (SceneGameData.instance.HeroView == HeroView.Female)
                return LoadGOFromResource("TutorialGirl2");
            else
                return LoadGOFromResource("TutorialBoy2");
        }
    }

    private GameObject LoadGOFromResource(string name)
    {
        // The path is relative to a Resources folder, for example "TutorialResources/TutorialBoy".
        // Null comes back when no GameObject is there.
        string path = "TutorialResources/" + name;
        GameObject result = Resources.Load(path, typeof(GameObject)) as GameObject;

        return result;
    }
}
