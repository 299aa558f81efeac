using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Island scene state shared by the units: replace mode, the world to switch to, the camera and
/// interface blockers, the screen size in inches and the resources that can be collected now
/// (those on open land).
/// </summary>
public class App : MonoBehaviour
{
    private static App _instance;

    /// <summary>
    /// Screen that dims the island behind some windows.
    /// </summary>
    [SerializeField]
    private GameObject fade;

    /// <summary>
    /// Input components of the interface cameras (flat and 3D), switched off to block the interface.
    /// </summary>
    [SerializeField]
    private Behaviour guiCameraInput;
    [SerializeField]
    private Behaviour guiCamera3DInput;

    /// <summary>
    /// Used when the device reports no pixel density.
    /// </summary>
    private const float DefaultScreenInch = 5f;

    public bool replaceMode;
    public bool needChangeWorld;
    public Replace CatchReplace;
    public float screenInchFloat = DefaultScreenInch;

    /// <summary>
    /// Open resources by sid.
    /// </summary>
    public Dictionary<int, List<Resource>> openMapResources = new Dictionary<int, List<Resource>>();

    public static App instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<App>();
            }
            return _instance;
        }
    }

    public string ChangeWorldName { get; private set; }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        Island.OnZoneOpened += OnZoneOpened;
        if (UnitsManager.instance != null)
            UnitsManager.instance.InvokedOnAllUnitsLoad += OnAllUnitsLoad;
    }

    /// <summary>
    /// The islands know their open land once all units are placed (UnitPool.OnAllUnitsLoad), so the
    /// list is made after that; units added later (bought, spawned) refresh it from then on.
    /// </summary>
    private void OnAllUnitsLoad()
    {
        UnitsManager.instance.OnAddUnit += RefreshOpenResources;
        RefreshOpenResources();
    }

    private void OnDestroy()
    {
        Island.OnZoneOpened -= OnZoneOpened;
        if (UnitsManager.instance != null)
            UnitsManager.instance.OnAddUnit -= RefreshOpenResources;
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// A trip to a friend's island keeps the last own island as the one to come back to.
    /// </summary>
    public void SetChangeWorldName(string worldName, TravelType type)
    {
        if (type == TravelType.ToOwnIsland)
        {
            ChangeWorldName = worldName;
        }
    }

    /// <summary>
    /// isEnable blocks moving the island camera; the two others block the interface cameras.
    /// </summary>
    public void EnableDisableCamera(bool isEnable, bool isEnableGUI = false, bool isEnableGUI3D = false)
    {
        if (Camera.main != null)
        {
            CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
            if (cameraControl != null)
            {
                cameraControl.MoveDisable = isEnable;
            }
        }

        if (guiCameraInput != null)
            guiCameraInput.enabled = !isEnableGUI;
        if (guiCamera3DInput != null)
            guiCamera3DInput.enabled = !isEnableGUI3D;
    }

    public void EnableDisableFade(bool isEnable)
    {
        if (fade != null)
        {
            fade.SetActive(isEnable);
        }
    }

    /// <summary>
    /// Diagonal of the screen in inches; tablets (7 inches and more) may zoom out further.
    /// </summary>
    public void InitScreenInch()
    {
        float dpi = Screen.dpi;
        if (dpi <= 0f)
        {
            screenInchFloat = DefaultScreenInch;
            return;
        }

        float width = Screen.width / dpi;
        float height = Screen.height / dpi;
        screenInchFloat = Mathf.Sqrt(width * width + height * height);
    }

    #region Open resources

    public bool IsResourceOpen(Resource resource)
    {
        List<Resource> resources;
        return resource != null && openMapResources.TryGetValue(resource.sid, out resources) && resources.Contains(resource);
    }

    /// <summary>
    /// The first open resource of this sid, or null when there is none.
    /// </summary>
    public Unit GetOpenResource(int sid)
    {
        List<Resource> resources;
        if (!openMapResources.TryGetValue(sid, out resources))
            return null;

        resources.RemoveAll(resource => resource == null);
        return resources.Count > 0 ? resources[0] : null;
    }

    /// <summary>
    /// The first open resource of the first sid in the list that has one.
    /// </summary>
    public Unit GetOpenResource(List<int> sids)
    {
        foreach (int sid in sids)
        {
            Unit resource = GetOpenResource(sid);
            if (resource != null)
                return resource;
        }
        return null;
    }

    public void RemoveOpenResource(Resource resource)
    {
        List<Resource> resources;
        if (openMapResources.TryGetValue(resource.sid, out resources))
        {
            resources.Remove(resource);
        }
    }

    private void OnZoneOpened(object sender, Island.ZoneEventArgs e)
    {
        RefreshOpenResources();
    }

    private void RefreshOpenResources(int sid)
    {
        RefreshOpenResources();
    }

    /// <summary>
    /// Collects every resource of the island that is not blocked by closed land.
    /// </summary>
    private void RefreshOpenResources()
    {
        openMapResources.Clear();
        if (UnitsManager.instance == null)
            return;

        foreach (Unit unit in UnitsManager.instance.GetAllUnits())
        {
            Resource resource = unit as Resource;
            if (resource == null || resource.replace == null || resource.replace.isBlocked)
                continue;

            List<Resource> resources;
            if (!openMapResources.TryGetValue(resource.sid, out resources))
            {
                resources = new List<Resource>();
                openMapResources.Add(resource.sid, resources);
            }
            resources.Add(resource);
        }
    }

    #endregion

    /// <summary>
    /// Debug copy of a save or an answer, kept beside the project while running in the editor.
    /// </summary>
    public static void WriteFile(string fileName, string content)
    {
        if (!Application.isEditor)
            return;

        try
        {
            string directory = Path.Combine(Application.dataPath, "SaveDumps");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, fileName + ".txt"), content ?? string.Empty);
        }
        catch (Exception e)
        {
            Debug.LogWarning("WriteFile " + fileName + ": " + e.Message);
        }
    }
}
