// The editor's part for the editor tools (the engine's editor is not on these machines): for the tool
// named on the command line, it creates the tool's object on the engine stand-in (in the island scene of
// the program's start where the tool reads the island), sets the fields an editor user sets, calls what
// the editor calls (Start or the [ContextMenu] method), runs the frames and prints what the tool produced.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class EditorTools
{
    const string Usage = @"usage: EditorTools TOOL ARGS (input files are paths)
  MapEditor WIDTH HEIGHT ID RADIUS COL,ROW...   new map, cells painted with a RadiusBrush, SaveMap, LoadMap
  FlashUnitsReader UNITS_FILE                   ToConvert/<island object> in the island scene
  SidChanger MAPPING_FILE DATA_FILE             both copied under Application.dataPath
  CuterEngine SHEET_WxH ANIMATION_FILE WxH      sheet named after the animation file, cuts of WxH
  PlaceRocks COUNT X,Y,Z X,Y,Z LAYER
  WindTestActivator | StateMachineUnitTest | StockAdminHelper SID COUNT | LoadScene LABEL";

    /// <summary>
    /// Each process gets its own folder under the system temp path, named with the process id, so
    /// runs side by side never share prefs, maps, cuts or the server's state file.
    /// </summary>
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "editor-tools-" + Environment.ProcessId);
    // The console shows the tools' log and results; the start's log and the server stand-in's lines are not shown.
    static readonly TextWriter Out = Console.Out;
    /// <summary>
    /// While true, the log handler drops every message, so the start's and the waits' noise stays
    /// off the console.
    /// </summary>
    static bool starting;

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        Directory.CreateDirectory(Temp);
        // This is set before any scene or tool runs, so whatever reads PLAYERPREFS_PATH sees this
        // run's file.
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Temp, "playerprefs.json"));
        EngineLoop.RealTime = true;
        // From here on, Console output goes nowhere; Out captured the real console writer when the
        // class was initialized, so only lines written through Out are seen.
        Console.SetOut(TextWriter.Null);
        Debug.Logged += (type, text) => { if (!starting) Out.WriteLine("[" + type + "] " + text); };
        // Arguments after the tool name; a missing one fails with an index exception in the case
        // below, and a malformed number fails in int.Parse.
        string[] a = args.Skip(1).ToArray();
        switch (args[0])
        {
            case "MapEditor": MapTools(int.Parse(a[0]), int.Parse(a[1]), int.Parse(a[2]), int.Parse(a[3]), a.Skip(4).ToArray()); break;
            case "FlashUnitsReader": FlashUnits(a[0]); break;
            case "SidChanger": Sids(a[0], a[1]); break;
            case "CuterEngine": Cuter(Size(a[0]), a[1], Size(a[2])); break;
            case "PlaceRocks": Rocks(int.Parse(a[0]), Vector(a[1]), Vector(a[2]), a[3]); break;
            case "WindTestActivator": Wind(); break;
            // This tool needs no fields; the two frames let its Start and first Update run.
            case "StateMachineUnitTest": Tool<StateMachineUnitTest>(t => { }); EngineLoop.Run(2); break;
            case "StockAdminHelper": Stock(int.Parse(a[0]), int.Parse(a[1])); break;
            case "LoadScene": Scene(a[0]); break;
            default: Console.Error.WriteLine(Usage); return 2;
        }
        return 0;
    }

    // The tool's object as the editor makes it: the fields are set before it wakes (on a scene object, before it starts).
    static T Tool<T>(Action<T> set, GameObject on = null, string name = null) where T : Component
    {
        var go = on ?? new GameObject(name ?? typeof(T).Name);
        // A new object starts inactive, so its Awake waits until the fields are set. A given scene
        // object stays active: Awake runs inside AddComponent and set only comes before Start.
        go.SetActive(on != null);
        T tool = go.AddComponent<T>();
        set(tool);
        go.SetActive(true);
        return tool;
    }

    /// <summary>
    /// Parses "WxH", e.g. "64x32" gives (64, 32).
    /// </summary>
    static Vector2 Size(string text) => new Vector2(int.Parse(text.Split('x')[0]), int.Parse(text.Split('x')[1]));

    static Vector3 Vector(string text)
    {
        // The invariant culture makes "1.5,0,-2" read the same under any locale; at least three
        // numbers are needed and any extra ones are ignored.
        float[] v = text.Split(',').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    static void MapTools(int width, int height, int id, int radius, string[] cells)
    {
        var cell = new GameObject("Cell");
        cell.AddComponent<SpriteRenderer>();
        cell.AddComponent<CellEdit>();
        var model = new GameObject("IslandModel");
        // A non-zero position, printed again at the end, so any move the tool makes to MapObject
        // shows.
        model.transform.position = new Vector3(1, 2, 0);
        MapEditor editor = Tool<MapEditor>(e => { e.MapWidth = width; e.MapHeight = height; e.cellPrefab = cell; e.MapObject = model; }, name: "Map");
        // The editor scene's "new map" press; the painter picks the id and the brush, then holds the left button over the cells.
        editor.mapCont.CreateNewMap(editor.MapWidth, editor.MapHeight, editor.mapCont.map);
        editor.mapCont.selectedID = id;
        editor.mapCont.selectedBrush = new RadiusBrush(radius);
        // The left button stays down while each cell gets OnMouseOver, which is the painting
        // stroke; it is released before the frame runs.
        Input.SetMouseButton(0, true);
        foreach (string place in cells)
            editor.mapCont.Cells[int.Parse(place.Split(',')[1]), int.Parse(place.Split(',')[0])].SendMessage("OnMouseOver");
        Input.SetMouseButton(0, false);
        // One frame lets the painted cells settle before the grid is printed.
        EngineLoop.Run(1);
        PrintMap("painted", editor.mapCont.map);

        string file = Path.Combine(Temp, "map.json");
        editor.SaveMap(file);
        Out.WriteLine("SaveMap " + file + ":\n" + File.ReadAllText(file));
        // The map is reset and then loaded back from the saved file, so the second print shows
        // what the save and load round trip kept.
        editor.ResetMap();
        editor.LoadMap(MapHelper.Instance.LoadMap(file));
        EngineLoop.Run(1);
        PrintMap("LoadMap", editor.mapCont.map);
        Out.WriteLine("cells " + editor.GetComponentsInChildren<CellEdit>().Length + ", model at " + model.transform.position);
    }

    static void PrintMap(string what, Map map)
    {
        Out.WriteLine(what + " " + map.MapWidth + "x" + map.MapHeight + ":");
        for (int row = 0; row < map.MapHeight; row++)
            Out.WriteLine("  " + string.Join(" ", Enumerable.Range(0, map.MapWidth).Select(col => map.Grid[row, col])));
    }

    static void FlashUnits(string units)
    {
        Island island = StartIsland();
        string resource = Path.Combine(Resources.Folder, "ToConvert", island.name + ".txt");
        Directory.CreateDirectory(Path.GetDirectoryName(resource));
        File.Copy(units, resource, true);
        Out.WriteLine("island " + island.name + " at " + island.x + "," + island.y + ", " + island.cells + " cells x " + island.rows + " rows; " + resource);
        // The reader goes on the island's own active object. It needs no fields, so it wakes on
        // add and starts in the frames that follow.
        Tool<FlashUnitsReader>(t => { }, island.gameObject);
        EngineLoop.Run(2);
    }

    static void Sids(string mapping, string data)
    {
        Directory.CreateDirectory(Application.dataPath);
        foreach (string file in new[] { mapping, data })
            File.Copy(file, Path.Combine(Application.dataPath, Path.GetFileNameWithoutExtension(file) + ".txt"), true);
        var tool = Tool<SidChanger>(t =>
        {
            t.NameTextWithSids = Path.GetFileNameWithoutExtension(mapping);
            t.NameTextWhereNeedChangeSid = Path.GetFileNameWithoutExtension(data);
        });
        // DoMagic is called directly, as the editor's menu would call it. The result is read back
        // from the data file's name under dataPath.
        tool.DoMagic();
        string result = Path.Combine(Application.dataPath, tool.NameTextWhereNeedChangeSid + ".txt");
        Out.WriteLine(result + ":\n" + File.ReadAllText(result));
    }

    static void Cuter(Vector2 sheet, string animation, Vector2 size)
    {
        // The tool reads and writes under the editor project's folder: the run's own.
        animation = Path.GetFullPath(animation);
        // The animation path was made absolute first, so it still resolves after the current
        // directory moves to the run's folder. Every relative path below lies under Temp.
        Directory.SetCurrentDirectory(Temp);
        string name = Path.GetFileNameWithoutExtension(animation);
        Directory.CreateDirectory("Assets/Tools/SpriteCuter/AnimationCuts");
        Directory.CreateDirectory("Assets/Tools/SpriteCuter/AnimationData");
        File.Copy(animation, "Assets/Tools/SpriteCuter/AnimationData/" + name + ".txt", true);
        Tool<CuterEngine>(t =>
        {
            // A blank sheet of the given size, named after the animation file: walk.txt gives a
            // texture named "walk", matching AnimationData/walk.txt.
            t.spritesToCut = new[] { new Texture2D((int)sheet.x, (int)sheet.y) { name = name } };
            t.textureSize = size;
        });
        EngineLoop.Run(2);
        // Cuts are listed in name order with their byte length beside the requested cut size.
        foreach (var cut in new DirectoryInfo("Assets/Tools/SpriteCuter/AnimationCuts").GetFiles().OrderBy(f => f.Name))
            Out.WriteLine(cut.FullName + ": " + cut.Length + " bytes = " + size.x + "x" + size.y + " RGBA");
    }

    static void Rocks(int count, Vector3 first, Vector3 second, string layer)
    {
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject Rock(string name)
        {
            var rock = new GameObject(name);
            rock.transform.SetParent(prefabs.transform);
            rock.AddComponent<SpriteRenderer>();
            return rock;
        }
        Tool<PlaceRocks>(t =>
        {
            t.rocks = new[] { Rock("rock_a"), Rock("rock_b") };
            t.rockCount = count;
            (t.first, t.second) = (new GameObject("first").transform, new GameObject("second").transform);
            (t.first.position, t.second.position) = (first, second);
            t.sortingLayerName = layer;
        });
        EngineLoop.Run(2);
        foreach (var rock in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.transform.parent == null))
            Out.WriteLine(rock.name + " at " + rock.transform.position + ", rotation " + rock.transform.eulerAngles + ", " + rock.sortingLayerName + " order " + rock.sortingOrder);
    }

    static void Wind()
    {
        Island island = StartIsland();
        // The island places its units three seconds after its start; the game's log is not shown but the tool's.
        bool placed = false;
        UnitPool.OnAllUnitsLoad += () => placed = true;
        starting = true;
        // The unit load is waited for with the log muted, for at most 600 frames. The result is
        // not checked, so the run goes on either way.
        EngineLoop.RunUntil(() => placed, 600);
        starting = false;
        // The private island field is set through reflection while the new object is still
        // inactive, before its Awake.
        var tool = Tool<WindTestActivator>(t => typeof(WindTestActivator).GetField("island", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, island));
        EngineLoop.Run(2);
        // The test blows over cells 30..49 x 30..49: the run's grid is 50x50, with the island's 20x20 cells (and their units) there.
        var grid = new GridNode[50, 50];
        for (int x = 0; x < 50; x++)
            for (int y = 0; y < 50; y++)
                grid[x, y] = x >= 30 && y >= 30 ? island.grid[x - 30, y - 30] : new GridNode(0, true);
        // Test reads island.grid, so it is replaced before Test is invoked.
        island.grid = grid;
        Out.WriteLine("island " + island.name + " grid " + grid.GetLength(0) + "x" + grid.GetLength(1) + ", its cells at 30..49: Test WIND");
        typeof(WindTestActivator).GetMethod("Test", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);
        float start = Time.time;
        starting = true;
        EngineLoop.Run(30);
        starting = false;
        // A unit can occupy several nodes, so Distinct prints each unit once.
        foreach (Unit unit in grid.Cast<GridNode>().SelectMany(node => node.obj).Distinct())
            Out.WriteLine("unit " + unit.sid + " rotation z " + unit.transform.eulerAngles.z.ToString("0.0") + " after " + (Time.time - start).ToString("0.0") + " s");
    }

    static void Stock(int sid, int count)
    {
        StartIsland();
        var tool = Tool<StockAdminHelper>(t => { t.StockItemSid = sid; t.ItemsCount = count; });
        // The three reads come before the add, between the add and the remove, and after the
        // remove, so their logged counts show each change.
        tool.GetItemStockCount();
        tool.AddItemToStock();
        tool.GetItemStockCount();
        tool.RemoveItemFromStock();
        tool.GetItemStockCount();
        // The editor user highlights in the stock window once it is open.
        WindowManager.instance.AddWindowToQueue(WindowUtility.stockWindow, WindowPriority.OverOtherWindows, null);
        starting = true;
        // The highlight needs the open window. The wait is muted and capped at 600 frames.
        EngineLoop.RunUntil(() => WindowManager.instance.IsWindowOpen(WindowUtility.stockWindow), 600);
        starting = false;
        // A NullReferenceException anywhere in the highlight or the field read is reported as the
        // island scene having no stock window.
        try
        {
            tool.HightlightStockItem();
            EngineLoop.Run(2);
            // The highlighted item is the window's private field, read through reflection after
            // two frames.
            var item = (StockItem)typeof(StockWindow).GetField("_highlightedStockItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(WindowManager.instance.GetWindow(WindowUtility.stockWindow));
            Out.WriteLine("highlighted " + item.ItemData.ItemSid + " in the open " + WindowUtility.stockWindow);
        }
        catch (NullReferenceException)
        {
            Out.WriteLine("no " + WindowUtility.stockWindow + " in the island scene to highlight " + sid + " in");
        }
    }

    static void Scene(string label)
    {
        var text = new GameObject("Label").AddComponent<UILabel>();
        text.text = label;
        // LoadScene reads the level from a UILabel's text. The OnClick message stands in for the
        // button press, and two frames let the load begin.
        Tool<LoadScene>(t => t.levelNum = text).SendMessage("OnClick");
        EngineLoop.Run(2);
    }

    // The program's start (host/Program.cs) against a game server stand-in of the run's own, to the loaded island; its log is not shown.
    static Island StartIsland()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        starting = true;
        // A background thread does not keep the process alive once Main returns. The server keeps
        // its state in the run's folder.
        new Thread(() => GameServer.Program.Main(new[] { port.ToString(), Path.Combine(Temp, "server.json") })) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
        Environment.SetEnvironmentVariable("INTERNET_CHECK_HOST", "localhost");
        bool loaded = false;
        // The handler is added before the preloader loads, so the island scene's SceneLoad cannot
        // be missed.
        LoadManager.SceneLoad += () => loaded = true;
        Program.RegisterScenes();
        SceneManager.LoadScene(Program.Preloader);
        // The start may take up to 6000 frames. Reaching none of them is an error, since every
        // caller needs the island.
        bool reached = EngineLoop.RunUntil(() => loaded, 6000);
        starting = false;
        if (!reached)
            throw new InvalidOperationException("no island scene loaded");
        Out.WriteLine("island scene " + SceneManager.GetActiveScene().name + " loaded after " + Time.frameCount + " frames");
        // The loaded scene's Island, which FlashUnits, Wind and Stock work on.
        return UnityEngine.Object.FindObjectOfType<Island>();
    }
}
