/*
 * Turns the "replicas" array of a cutscene JSON document into typed action parameter objects for a
 * tutorial cutscene. parseActions walks the array and hands each object entry to parseAction.
 * parseAction switches on the entry's "act" string, calls the matching per-act parser, adds the
 * result to the matching list on the CutScenesData_new passed in, and stamps it with its array
 * index as order. Each per-act parser creates its parameters object, sets its act and fills the
 * shared fields (finish type, timer, waitNext, qid) through small helpers. ParseDefaultParameters
 * then reads the target and the common flags, and the parser finishes by reading its own keys from
 * "params". Absent optional keys leave fields at their defaults, while present but malformed
 * values make the Parse calls throw.
 */
using System.Collections.Generic;
using TutorialScripts.NewCutScene;
using UnityEngine;
using TutorialScripts.NewCutScene.BlockInterface;
using TutorialScripts.NewCutScene.Tween;
using TutorialScripts.NewCutScene.HighLight;
using TutorialScripts.NewCutScene.WalkTo;
using TutorialScripts.NewCutScene.Mark;
using TutorialScripts.NewCutScene.UIHighlight;
using TutorialScripts.NewCutScene.UnblockInterface;
using TutorialScripts.NewCutScene.Unfollow;
using TutorialScripts.NewCutScene.Fade;
using TutorialScripts.NewCutScene.UnFade;
using TutorialScripts.NewCutScene.Hand;
using TutorialScripts.NewCutScene.Move;
using TutorialScripts.NewCutScene.Instantiate;
using TutorialScripts.NewCutScene.Say;
using TutorialScripts.NewCutScene.Follow;
using TutorialScripts.NewCutScene.Focus;
using TutorialScripts.NewCutScene.Destroy;
using TutorialScripts.NewCutScene.Click;
using TutorialScripts.NewCutScene.ChangeInterfaceState;
using TutorialScripts.NewCutScene.MarkUI;
using TutorialScripts.NewCutScene.Event;

public class CutScenesJsonParserHelper_new : JsonParserHelper
{
    static Dictionary<string, int> actSwitchMap;

    /// <summary>
    /// Keeps the JSON root for later calls; parseActions and getTest both expect it to hold a
    /// "replicas" array and index into it.
    /// </summary>
    public CutScenesJsonParserHelper_new(LitJson.JsonData dataToSearch)
    {
        this.dataToSearch = dataToSearch;
    }

    /// <summary>
    /// Fills data's per-act lists in replica order. Entries that are not JSON objects, or that lack
    /// an "act" key, are logged with their index and skipped. The loop index is passed on as the
    /// order, so order matches the position in "replicas" and can have gaps: for [Say, 5, Move] the
    /// Say gets order 0, the 5 is logged, and the Move gets order 2.
    /// </summary>
    internal List<BaseParameters> parseActions(GameDataModel.CutScenesData_new data)
    {
        var result = new List<BaseParameters>();

        for (var i = 0; i < dataToSearch["replicas"].Count; i++)
        {
            var jsonData = dataToSearch["replicas"][i];

            // IsObject is tested first, so Keys is only asked of objects; the && stops at the
            // first false.
            if (jsonData.IsObject && jsonData.Keys.Contains("act"))
            {
                // The returned object is not kept here because parseAction has already added it to
                // data. For an unknown act it returns null and adds nothing.
                parseAction(jsonData, i, data);
            }
            else
            {
                // Logs the index of the bad entry so it can be found in the replicas array.
                Debug.Log("у действия " + i + " что-то пошло не так");
            }
        }

        return result;
    }

    /// <summary>
    /// Scans the replicas for the first object whose act is exactly "BlockInterface" and builds its
    /// parameters with the same steps as parseBlockInterface. No CutScenesData_new is touched and
    /// no order is set. Returns null when no such entry exists, and any later BlockInterface
    /// entries are not looked at.
    /// </summary>
    public BlockInterfaceParameters getTest()
    {
        for (var i = 0; i < dataToSearch["replicas"].Count; i++)
        {
            var jsonData = dataToSearch["replicas"][i];

            if (jsonData.IsObject && jsonData.Keys.Contains("act") && jsonData.IsObject && jsonData["act"].ToString() == "BlockInterface")
            {
                var parameters = new BlockInterfaceParameters();

                var p = dataToSearch["replicas"][i];

                parameters.act = Acts.BlockInterfaceAct;
                parameters.FinishType = parseFinishType(p);
                parameters.waitForNextActComplete = parseWaitForNextAct(p);
                parameters.QID = parseQID(p);
                ParseDefaultParameters(parameters, p);
                parameters.TimerTime = parseTimerTime(p);
                //BLOCK interface
                if (p.Keys.Contains("params"))
                {
                    if (p["params"].Keys.Contains("cameraOn"))
                    {
                        // bool.Parse accepts true or false in any letter case; any other text
                        // throws a FormatException.
                        parameters.cameraOn = bool.Parse(p["params"]["cameraOn"].ToString());
                    }
                }

                return parameters;

            }
        }

        return null;
    }

    /// <summary>
    /// Dispatches on the exact, case-sensitive act string: "UnFollow" matches, but "Unfollow" falls
    /// to default. Each matched case returns the parsed object and also appends it, cast to its
    /// concrete type, to the list on data for that act, so those lists must already exist. An
    /// unknown act returns null before order is set and adds nothing.
    /// </summary>
    private BaseParameters parseAction(LitJson.JsonData jsonData, int order, GameDataModel.CutScenesData_new data)
    {
        BaseParameters result;

        switch (jsonData["act"].ToString())
        {
            case "Highlight":
                result = parseHighLight(jsonData);
                data.highlightParameters.Add(result as HighlightParameters);
                break;
            case "Tween":
                result = parseTween(jsonData);
                data.tweenParameters.Add(result as TweenParameters);
                break;
            case "WalkTo":
                result = parseWalkTo(jsonData);
                data.walkParameteres.Add(result as WalkParameteres);
                break;
            case "Mark":
                result = parseMarkAct(jsonData);
                data.markParameters.Add(result as MarkParameters);
                break;
            case "UIHighlight":
                result = parseUIHighlight(jsonData);
                data.uiHighlightParameters.Add(result as UIHighlightParameters);
                break;
            case "BlockInterface":
                result = parseBlockInterface(jsonData);
                data.blockInterfaceParameters.Add(result as BlockInterfaceParameters);
                break;
            case "ChangeInterfaceState":
                result = parseChangeInterfaceState(jsonData);
                data.changeInterfaceStateParameters.Add(result as ChangeInterfaceStateParameters);
                break;
            case "Click":
                result = parseClick(jsonData);
                data.clickParameters.Add(result as ClickParameters);
                break;
            case "Destroy":
                result = parseDestroy(jsonData);
                data.destroyParameters.Add(result as DestroyParameters);
                break;
            case "Focus":
                result = parseFocus(jsonData);
                data.focusParameters.Add(result as FocusParameters);
                break;
            case "Follow":
                result = parseFollow(jsonData);
                data.followParameters.Add(result as FollowParameters);
                break;
            case "Instantiate":
                result = parseInstantiate(jsonData);
                data.instantiateParameters.Add(result as InstantiateParameters);
                break;
            case "Move":
                result = parseMove(jsonData);
                data.moveParameters.Add(result as MoveParameters);
                break;
            case "Say":
                result = parseSay(jsonData);
                data.sayParameters.Add(result as SayParameters);
                break;
            case "UnblockInterface":
                result = parseUnblockInterface(jsonData);
                data.unblockInterfaceParameters.Add(result as UnblockInterfaceParameters);
                break;
            // The JSON name is "UnFollow" with a capital F, while the parser and the list use
            // Unfollow.
            case "UnFollow":
                result = parseUnfollow(jsonData);
                data.unfollowParameters.Add(result as UnfollowParameters);
                break;
            case "Fade":
                result = parseFade(jsonData);
                data.fadeParameteres.Add(result as FadeParameteres);
                break;
            case "UnFade":
                result = parseUnFade(jsonData);
                data.unFadeParameteres.Add(result as UnFadeParameteres);
                break;
            // Delay has no parser of its own. It is read with the UnFade parser, so a params.time
            // value becomes its Time. Its act is then overwritten to Delay, and it is stored among
            // the UnFade parameters.
            case "Delay":
                result = parseUnFade(jsonData);
                result.act = Acts.Delay;
                data.unFadeParameteres.Add(result as UnFadeParameteres);
                break;

            case "Hand":
                result = parseHand(jsonData);
                data.handParameters.Add(result as HandParameters);
                break;
            case "Drag":
                result = parseDrag(jsonData);
                data.dragParameters.Add(result as DragParameters);
                break;
            case "MarkUI":
                result = parseMarkUI(jsonData);
                data.markUIParameters.Add(result as MarkUIParameters);
                break;
            case "Event":
                result = parseEventParameters(jsonData);
                data.eventParameters.Add(result as EventParameters);
                break;


            default:
                return null;
        }

        // Set after the switch so that no per-act parser has to know the entry's position; the
        // value is the replica's index from parseActions.
        result.order = order;

        return result;
    }

    /// <summary>
    /// Event entries carry only act, qid and the default parameters. Finish type, timer and
    /// waitNext are not read here, so those fields keep whatever EventParameters starts with.
    /// </summary>
    private EventParameters parseEventParameters(LitJson.JsonData jsonData)
    {
        var parameters = new EventParameters();

        parameters.act = Acts.EventAct;
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        return parameters;
    }

    /// <summary>
    /// Reads the marker's optional scale, rotation and 2D position from params. Each key is checked
    /// on its own, so any subset may appear.
    /// </summary>
    private MarkUIParameters parseMarkUI(LitJson.JsonData jsonData)
    {
        var parameters = new MarkUIParameters();

        parameters.act = Acts.MarkUIAct;

        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("scale"))
            {
                parameters.Scale = float.Parse(jsonData["params"]["scale"].ToString());
            }
            if (jsonData["params"].Keys.Contains("rotation"))
            {
                parameters.Rotation = float.Parse(jsonData["params"]["rotation"].ToString());
            }
            if (jsonData["params"].Keys.Contains("position"))
            {
                // Only the x and y components are written, so any other component of Position
                // keeps its prior value.
                parameters.Position.x = float.Parse(jsonData["params"]["position"]["x"].ToString());
                parameters.Position.y = float.Parse(jsonData["params"]["position"]["y"].ToString());
            }
        }

        return parameters;
    }

    /// <summary>
    /// Unfollow needs nothing beyond the shared fields and target, so no act-specific params key is
    /// read.
    /// </summary>
    private UnfollowParameters parseUnfollow(LitJson.JsonData jsonData)
    {
        var parameters = new UnfollowParameters();

        parameters.act = Acts.UnFollowAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        return parameters;
    }

    /// <summary>
    /// Fade and UnFade are read the same way apart from the act value: the shared fields plus an
    /// optional params.time duration.
    /// </summary>
    private FadeParameteres parseFade(LitJson.JsonData jsonData)
    {
        var parameters = new FadeParameteres();
        parameters.act = Acts.FadeAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("time"))
        {
            parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
        }

        return parameters;
    }

    private UnFadeParameteres parseUnFade(LitJson.JsonData jsonData)
    {
        var parameters = new UnFadeParameteres();
        parameters.act = Acts.UnFadeAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("time"))
        {
            parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
        }

        return parameters;
    }

    /// <summary>
    /// Hand reads an optional time, start and end positions, a window type and a grid order. Each
    /// position is read as a full Vector3, taking x, y and z from the JSON.
    /// </summary>
    private HandParameters parseHand(LitJson.JsonData jsonData)
    {
        var parameters = new HandParameters();
        parameters.act = Acts.HandAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);


        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("time"))
            {
                parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
            }
            if (jsonData["params"].Keys.Contains("fromPosition"))
            {
                var x = jsonData["params"]["fromPosition"]["x"];
                var y = jsonData["params"]["fromPosition"]["y"];
                var z = jsonData["params"]["fromPosition"]["z"];
                parameters.FromPosition = new Vector3(
                   float.Parse(jsonData["params"]["fromPosition"]["x"].ToString()),
                   float.Parse(jsonData["params"]["fromPosition"]["y"].ToString()),
                   float.Parse(jsonData["params"]["fromPosition"]["z"].ToString())
                );
            }
            if (jsonData["params"].Keys.Contains("toPosition"))
            {
                parameters.ToPosition = new Vector3(
                    float.Parse(jsonData["params"]["toPosition"]["x"].ToString()),
                    float.Parse(jsonData["params"]["toPosition"]["y"].ToString()),
                    float.Parse(jsonData["params"]["toPosition"]["z"].ToString())
                    );
            }
            if (jsonData.Keys.Contains("params"))
            {
                if (jsonData["params"].Keys.Contains("winType"))
                {

                    // Only "ProductFieldWindow" is recognised for Hand; any other winType, such as
                    // "ShopWindow", becomes NaN. When winType is absent, WindowTypeName is not
                    // written at all.
                    switch (jsonData["params"]["winType"].ToString())
                    {
                        case "ProductFieldWindow":
                            parameters.WindowTypeName = UIHighlightParameters.WindowType.ProductFieldWindow;
                            break;
                        default:
                            parameters.WindowTypeName = UIHighlightParameters.WindowType.NaN;
                            break;
                    }
                }
                if (jsonData["params"].Keys.Contains("order"))
                {
                    // order is parsed as an integer, so a value like 2.5 makes int.Parse throw
                    // instead of rounding.
                    parameters.ItemOrderInGrid = int.Parse(jsonData["params"]["order"].ToString());
                }
            }
        }

        return parameters;
    }

    /// <summary>
    /// Drag handles time, positions, winType and order the same way Hand does, and adds rewind
    /// settings and an onMove flag.
    /// </summary>
    private DragParameters parseDrag(LitJson.JsonData jsonData)
    {
        var parameters = new DragParameters();
        parameters.act = Acts.DragAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("time"))
            {
                parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
            }
            if (jsonData["params"].Keys.Contains("fromPosition"))
            {
                var x = jsonData["params"]["fromPosition"]["x"];
                var y = jsonData["params"]["fromPosition"]["y"];
                var z = jsonData["params"]["fromPosition"]["z"];
                parameters.FromPosition = new Vector3(
                   float.Parse(jsonData["params"]["fromPosition"]["x"].ToString()),
                   float.Parse(jsonData["params"]["fromPosition"]["y"].ToString()),
                   float.Parse(jsonData["params"]["fromPosition"]["z"].ToString())
                );
            }
            if (jsonData["params"].Keys.Contains("toPosition"))
            {
                parameters.ToPosition = new Vector3(
                    float.Parse(jsonData["params"]["toPosition"]["x"].ToString()),
                    float.Parse(jsonData["params"]["toPosition"]["y"].ToString()),
                    float.Parse(jsonData["params"]["toPosition"]["z"].ToString())
                    );
            }
            if (jsonData["params"].Keys.Contains("rewind"))
            {
                parameters.rewind = (bool.Parse(jsonData["params"]["rewind"].ToString()));

                // rewindNum is read only when a rewind key is present, whatever that key's value.
                // So {"rewind":false,"rewindNum":3} still stores 3, while a rewindNum without
                // rewind is ignored.
                if (jsonData["params"].Keys.Contains("rewindNum"))
                {
                    parameters.rewindNum = (int.Parse(jsonData["params"]["rewindNum"].ToString()));
                }
            }
            if (jsonData["params"].Keys.Contains("onMove"))
            {
                // The JSON key is onMove but the field it fills is listenOnMove.
                parameters.listenOnMove = (bool.Parse(jsonData["params"]["onMove"].ToString()));
            }
            if (jsonData.Keys.Contains("params"))
            {
                if (jsonData["params"].Keys.Contains("winType"))
                {

                    switch (jsonData["params"]["winType"].ToString())
                    {
                        case "ProductFieldWindow":
                            parameters.WindowTypeName = UIHighlightParameters.WindowType.ProductFieldWindow;
                            break;
                        default:
                            parameters.WindowTypeName = UIHighlightParameters.WindowType.NaN;
                            break;
                    }
                }
                if (jsonData["params"].Keys.Contains("order"))
                {
                    parameters.ItemOrderInGrid = int.Parse(jsonData["params"]["order"].ToString());
                }
            }
        }

        return parameters;
    }


    /// <summary>
    /// Shared fields only. Calling ParseDefaultParameters before the other helpers makes no
    /// difference here, because it writes different fields from them.
    /// </summary>
    private UnblockInterfaceParameters parseUnblockInterface(LitJson.JsonData jsonData)
    {
        var parameters = new UnblockInterfaceParameters();

        parameters.act = Acts.UnblockInterfaceAct;
        parameters.FinishType = parseFinishType(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        return parameters;
    }

    /// <summary>
    /// Say reads an optional 3D pivot offset, a display time, a locale string and whether skipping
    /// is allowed.
    /// </summary>
    private SayParameters parseSay(LitJson.JsonData jsonData)
    {
        var parameters = new SayParameters();
        parameters.act = Acts.SayAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("offset"))
            {
                parameters.PivotOffset = new Vector3(
                   float.Parse(jsonData["params"]["offset"]["x"].ToString()),
                   float.Parse(jsonData["params"]["offset"]["y"].ToString()),
                   float.Parse(jsonData["params"]["offset"]["z"].ToString())
                );
            }
            if (jsonData["params"].Keys.Contains("time"))
            {
                parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
            }
            if (jsonData["params"].Keys.Contains("locale"))
            {
                // Locale is stored as raw text; its value is not checked against anything here.
                parameters.Locale = jsonData["params"]["locale"].ToString();
            }

            if (jsonData["params"].Keys.Contains("skip"))
            {
                // The JSON key is skip and the field is skipEnabled.
                parameters.skipEnabled = bool.Parse(jsonData["params"]["skip"].ToString());
            }

        }

        return parameters;
    }

    /// <summary>
    /// Move reads only a 2D destination. Its z is always 0, so any z given in the JSON position is
    /// ignored.
    /// </summary>
    private MoveParameters parseMove(LitJson.JsonData jsonData)
    {
        var parameters = new MoveParameters();
        parameters.act = Acts.MoveAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("position"))
            {
                parameters.Destination = new Vector3(
                    float.Parse(jsonData["params"]["position"]["x"].ToString()),
                    float.Parse(jsonData["params"]["position"]["y"].ToString()),
                    0
                );
            }
        }

        return parameters;
    }

    /// <summary>
    /// Instantiate reads an optional rotation and a 2D position whose z is fixed at 0.
    /// </summary>
    private InstantiateParameters parseInstantiate(LitJson.JsonData jsonData)
    {
        var parameters = new InstantiateParameters();
        parameters.act = Acts.InstantiateAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("rotation"))
            {
                // The rotation is one whole number of degrees applied about the x axis only. "90"
                // gives Euler(90, 0, 0), while a fractional value like 90.5 makes int.Parse throw.
                parameters.Rotation = Quaternion.Euler(int.Parse(jsonData["params"]["rotation"].ToString()), 0, 0);
            }
            if (jsonData["params"].Keys.Contains("position"))
            {
                parameters.Position = new Vector3(
                    float.Parse(jsonData["params"]["position"]["x"].ToString()),
                    float.Parse(jsonData["params"]["position"]["y"].ToString()),
                    0
                );
            }

        }

        return parameters;
    }

    /// <summary>
    /// Follow carries only the shared fields and target; nothing act-specific is read.
    /// </summary>
    private FollowParameters parseFollow(LitJson.JsonData jsonData)
    {
        var parameters = new FollowParameters();
        parameters.act = Acts.FollowAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        return parameters;
    }

    /// <summary>
    /// Focus reads an optional duration and a full 3D position. Unlike Move and Instantiate, z here
    /// comes from the JSON.
    /// </summary>
    private FocusParameters parseFocus(LitJson.JsonData jsonData)
    {
        var parameters = new FocusParameters();
        parameters.act = Acts.FocusAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("time"))
            {
                parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
            }
            if (jsonData["params"].Keys.Contains("position"))
            {

                parameters.Position = new Vector3(
                    float.Parse(jsonData["params"]["position"]["x"].ToString()),
                    float.Parse(jsonData["params"]["position"]["y"].ToString()),
                    float.Parse(jsonData["params"]["position"]["z"].ToString())
                );
            }
        }

        return parameters;
    }

    /// <summary>
    /// Destroy carries only the shared fields and target.
    /// </summary>
    private DestroyParameters parseDestroy(LitJson.JsonData jsonData)
    {
        var parameters = new DestroyParameters();
        parameters.act = Acts.DestroyAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        return parameters;
    }

    /// <summary>
    /// Click maps three window names. An unrecognised winType becomes NaN, and a missing one leaves
    /// WindowTypeName unwritten. A params.order value is stored as ItemOrderInGrid.
    /// </summary>
    private ClickParameters parseClick(LitJson.JsonData jsonData)
    {
        var parameters = new ClickParameters();
        parameters.act = Acts.ClickAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("winType"))
            {

                switch (jsonData["params"]["winType"].ToString())
                {
                    case "ConstructionWindow":
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.ConstructionWindow;
                        break;
                    case "ProductionWindow":
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.ProductionWindow;
                        break;
                    case "ShopWindow":
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.ShopWindow;
                        break;
                    default:
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.NaN;
                        break;
                }
            }
            if (jsonData["params"].Keys.Contains("order"))
            {
                parameters.ItemOrderInGrid = int.Parse(jsonData["params"]["order"].ToString());
            }
        }

        return parameters;
    }

    /// <summary>
    /// Maps the state name to an InterfaceState. The switch has no default case, so an unknown name
    /// such as "Half" leaves State untouched, the same as when the key is absent.
    /// </summary>
    private ChangeInterfaceStateParameters parseChangeInterfaceState(LitJson.JsonData jsonData)
    {
        var parameters = new ChangeInterfaceStateParameters();
        parameters.act = Acts.ChangeInterfaceStateAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("state"))
            {

                switch (jsonData["params"]["state"].ToString())
                {
                    case "Full":
                        parameters.State = InterfaceState.Full;
                        break;
                    case "AllTop":
                        parameters.State = InterfaceState.AllTop;
                        break;
                    case "TopLeftOnly":
                        parameters.State = InterfaceState.TopLeftOnly;
                        break;
                    case "TopLeftAndRight":
                        parameters.State = InterfaceState.TopLeftAndRight;
                        break;
                    case "None":
                        parameters.State = InterfaceState.None;
                        break;
                }

            }
        }

        return parameters;
    }

    /// <summary>
    /// The same steps as the body of getTest: the shared fields plus an optional cameraOn flag.
    /// </summary>
    private BlockInterfaceParameters parseBlockInterface(LitJson.JsonData jsonData)
    {
        var parameters = new BlockInterfaceParameters();
        parameters.act = Acts.BlockInterfaceAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);
        //BLOCK interface
        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("cameraOn"))
            {
                parameters.cameraOn = bool.Parse(jsonData["params"]["cameraOn"].ToString());
            }
        }



        return parameters;
    }

    /// <summary>
    /// UIHighlight recognises only two window names. "ShopWindow", which Click accepts, maps to NaN
    /// here.
    /// </summary>
    private UIHighlightParameters parseUIHighlight(LitJson.JsonData jsonData)
    {
        var parameters = new UIHighlightParameters();
        parameters.act = Acts.UIHighlightAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("winType"))
            {

                switch (jsonData["params"]["winType"].ToString())
                {
                    case "ConstructionWindow":
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.ConstructionWindow;
                        break;
                    case "ProductionWindow":
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.ProductionWindow;
                        break;
                    default:
                        parameters.WindowTypeName = UIHighlightParameters.WindowType.NaN;
                        break;
                }
            }
            if (jsonData["params"].Keys.Contains("order"))
            {
                parameters.ItemOrderInGrid = int.Parse(jsonData["params"]["order"].ToString());
            }
        }

        return parameters;
    }

    /// <summary>
    /// Tween reads its kind, a scalar target, a vector target and a duration. toValue and toVector
    /// are read independently, so both can be set whatever tweenType says.
    /// </summary>
    private TweenParameters parseTween(LitJson.JsonData jsonData)
    {
        var parameters = new TweenParameters();
        parameters.act = Acts.Tween;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("tweenType"))
            {

                switch (jsonData["params"]["tweenType"].ToString())
                {
                    case "Alpha":
                        parameters.TweenTypeName = TweenParameters.TweenType.Alpha;
                        break;
                    case "Position":
                        parameters.TweenTypeName = TweenParameters.TweenType.Position;
                        break;
                    case "Scale":
                        parameters.TweenTypeName = TweenParameters.TweenType.Scale;
                        break;
                    default:
                        // An unrecognised tweenType becomes NaN, while an absent one leaves
                        // TweenTypeName unwritten.
                        parameters.TweenTypeName = TweenParameters.TweenType.NaN;
                        break;
                }
            }
            if (jsonData["params"].Keys.Contains("toValue"))
            {
                parameters.ToValue = float.Parse(jsonData["params"]["toValue"].ToString());
            }
            if (jsonData["params"].Keys.Contains("toVector"))
            {
                parameters.ToVector3 = new Vector3(
                    float.Parse(jsonData["params"]["toVector"]["x"].ToString()),
                    float.Parse(jsonData["params"]["toVector"]["y"].ToString()),
                    float.Parse(jsonData["params"]["toVector"]["z"].ToString())
                );
            }
            if (jsonData["params"].Keys.Contains("time"))
            {
                parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
            }
        }

        return parameters;
    }

    /// <summary>
    /// Mark reads the shared fields plus an optional duration.
    /// </summary>
    private MarkParameters parseMarkAct(LitJson.JsonData jsonData)
    {
        var parameters = new MarkParameters();
        parameters.act = Acts.MarkAct;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("time"))
        {
            parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
        }

        return parameters;
    }

    /// <summary>
    /// WalkTo reads params.coords as a 2D tile coordinate; only x and y are read.
    /// </summary>
    private WalkParameteres parseWalkTo(LitJson.JsonData jsonData)
    {
        var parameters = new WalkParameteres();
        parameters.act = Acts.WalkTo;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("coords"))
        {
            parameters.MoveToTile = new Vector2(
                float.Parse(jsonData["params"]["coords"]["x"].ToString()),
                float.Parse(jsonData["params"]["coords"]["y"].ToString())
            );
        }

        return parameters;
    }

    /// <summary>
    /// Highlight reads the shared fields plus an optional duration.
    /// </summary>
    private HighlightParameters parseHighLight(LitJson.JsonData jsonData)
    {
        var parameters = new HighlightParameters();
        parameters.act = Acts.Highlight;
        parameters.FinishType = parseFinishType(jsonData);
        parameters.waitForNextActComplete = parseWaitForNextAct(jsonData);
        parameters.QID = parseQID(jsonData);
        ParseDefaultParameters(parameters, jsonData);
        parameters.TimerTime = parseTimerTime(jsonData);

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("time"))
        {
            parameters.Time = float.Parse(jsonData["params"]["time"].ToString());
        }

        return parameters;
    }

    /// <summary>
    /// Fills fields that every act shares apart from those the small helpers set: the target, the
    /// expiry limits and a set of boolean flags. Each flag is read only when its key is present in
    /// params. A target given as a JSON object supplies numeric sid and id; any other value is kept
    /// as text in Name. For example, {"target":"hero"} sets Name, while {"target":{"sid":2,"id":7}}
    /// sets SID 2 and ID 7.
    /// </summary>
    private void ParseDefaultParameters(BaseParameters parameters, LitJson.JsonData jsonData)
    {
        if (jsonData.Keys.Contains("target"))
        {
            if (jsonData["target"].IsObject)
            {

                // Both sid and id are read from an object target, and both must parse as whole
                // numbers.
                parameters.SID = int.Parse(jsonData["target"]["sid"].ToString());
                parameters.ID = int.Parse(jsonData["target"]["id"].ToString());


            }
            else
            {
                parameters.Name = jsonData["target"].ToString();
            }

        }

        // expireTime and expireSkipNum are checked separately, so either may appear without the
        // other.
        if (jsonData.Keys.Contains("params"))
        {
            if (jsonData["params"].Keys.Contains("expireTime"))
            {
                // expireTime is parsed as an integer, so a fractional value throws rather than
                // being rounded.
                parameters.expireTime = (int.Parse(jsonData["params"]["expireTime"].ToString()));
            }

            if (jsonData["params"].Keys.Contains("expireSkipNum"))
            {
                parameters.expireSkipNum = (int.Parse(jsonData["params"]["expireSkipNum"].ToString()));
            }
        }

        // The JSON key winClose fills closeWindow.
        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("winClose"))
        {
            parameters.closeWindow = bool.Parse(jsonData["params"]["winClose"].ToString());

        }

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("hardTutorialComplete"))
        {
            parameters.hardTutorialComplete = bool.Parse(jsonData["params"]["hardTutorialComplete"].ToString());

        }

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("softTutorialComplete"))
        {
            parameters.softTutorialComplete = bool.Parse(jsonData["params"]["softTutorialComplete"].ToString());

        }

        // JSON keys and fields differ in name here and below: cloudsOn fills cloudsEnabled, and
        // bigHand fills increasedHand.
        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("cloudsOn"))
        {
            parameters.cloudsEnabled = bool.Parse(jsonData["params"]["cloudsOn"].ToString());

        }

        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("bigHand"))
        {
            parameters.increasedHand = bool.Parse(jsonData["params"]["bigHand"].ToString());

        }

        // customEvent is written only when params exists; a replica without params keeps whatever
        // the parameters object starts with. When params exists, only "onAllUnitsLoad" maps to an
        // event, and any other or missing event gives None.
        CutSceneEvents ss = CutSceneEvents.None;
        if (jsonData.Keys.Contains("params"))
        {

            if (jsonData["params"].Keys.Contains("event"))
            {

                switch (jsonData["params"]["event"].ToString())
                {
                    case "onAllUnitsLoad":
                        ss = CutSceneEvents.OnAllUnitsLoad;
                        break;

                    default:
                        ss = CutSceneEvents.None;
                        break;
                }
            }
            else
            {
                ss = CutSceneEvents.None;
            }
            parameters.customEvent = ss;


        }


    }

    /// <summary>
    /// Returns Sequence when finish is absent or unrecognised. The accepted names are spelled
    /// "Paralel", so a JSON value of "Parallel" falls back to Sequence.
    /// </summary>
    private FinishTypes parseFinishType(LitJson.JsonData jsonData)
    {
        var finishType = FinishTypes.Sequence;

        if (jsonData.Keys.Contains("finish"))
        {
            switch (jsonData["finish"].ToString())
            {
                case "Paralel":
                    finishType = FinishTypes.Paralel;
                    break;
                case "Sequence":
                    finishType = FinishTypes.Sequence;
                    break;
                case "ParalelTimer":
                    finishType = FinishTypes.ParalelTimer;
                    break;
                case "SequenceTimer":
                    finishType = FinishTypes.SequenceTimer;
                    break;
                default:
                    finishType = FinishTypes.Sequence;
                    break;
            }
        }
        else
        {
            finishType = FinishTypes.Sequence;
        }

        return finishType;
    }

    /// <summary>
    /// Returns 0 when params.timerTime is absent, so acts without it carry a zero timer.
    /// </summary>
    private float parseTimerTime(LitJson.JsonData jsonData)
    {
        float timerTime = 0;
        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("timerTime"))
        {
            timerTime = float.Parse(jsonData["params"]["timerTime"].ToString());
        }

        return timerTime;
    }

    /// <summary>
    /// Returns false unless params.waitNext is present and parses as true.
    /// </summary>
    private bool parseWaitForNextAct(LitJson.JsonData jsonData)
    {
        bool parameter = false;
        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("waitNext"))
        {
            parameter = bool.Parse(jsonData["params"]["waitNext"].ToString());
        }
        return parameter;
    }

    /// <summary>
    /// Returns -1 when params.qid is absent; a qid that is present must parse as a whole number.
    /// </summary>
    private int parseQID(LitJson.JsonData jsonData)
    {
        int result = -1;
        if (jsonData.Keys.Contains("params") && jsonData["params"].Keys.Contains("qid"))
        {
            result = int.Parse(jsonData["params"]["qid"].ToString());
        }
        return result;
    }
}
