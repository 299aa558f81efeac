/*
 * A scene singleton that loads the mini-game settings, creates the matching mini game and shows
 * its entry button with a countdown while the event runs. LoadGameData stops early when the model
 * or its id is missing, the type is unknown, or the current world is not listed. When the user's
 * level is too low, it waits for level-ups instead. Otherwise InitTimer, once server time is
 * ready, shows the button and hooks TimerEnd_OnTick, which hides the button before the start time
 * or after the end time. StartMiniGame, EndMiniGame and PauseMiniGame only raise events for
 * subscribers such as the stone spawner.
 */
using System;
using UnityEngine;
using LitJson;

public class MiniGameManager : MonoBehaviour, IStartManager
{
    private static MiniGameManager _instance;
    private GameDataModel.DuckShooterDataModel _gameDataModel;
    private IMiniGame currentMiniGame;
    
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private UILabel timeLabel;

    public int minigameId;
    public static MiniGameManager instance
    {
        // Found once with FindObjectOfType and cached; it stays null while the scene has none.
        get
        {
            if(_instance == null)
                _instance = FindObjectOfType<MiniGameManager>();
            return _instance;
        }
    }

    public GameDataModel.DuckShooterDataModel GetMiniGameData
    {
        get
        {
            return _gameDataModel;
        }
    }

    public IMiniGame GetCurrentMiniGame
    {
        get
        {
            return currentMiniGame;
        }
    }
    
    public System.Action OnStartMiniGame;
    public System.Action OnEndMiniGame;
    public System.Action OnMininGamePause;

    public void LoadGameData()
    {
        _gameDataModel = GameData.GetModel<GameDataModel.DuckShooterDataModel>();
        if(_gameDataModel == null)
        {
            Debug.LogWarning("DuckShooterDataModel is empty");
            return;
        }
        minigameId = _gameDataModel.duckShooterData.Id;
      
        // An id of 0 is treated as no mini game set up.
        if (minigameId == 0)
        {
            Debug.Log("MiniGameDataModel is null");
            return;
        }
        
        EventTimeManager.instance.Initialization(minigameId, "minigames");
        // Only "MGShootingrange" creates a game; any other type returns with no game, so
        // GetSaveData returns null.
        switch (_gameDataModel.duckShooterData.Type)
        {
            case "MGShootingrange":
                currentMiniGame = new DuckShooterMiniGame();
                break;
            default:
                return;
        }
        // The game is initialised before the world and level checks, so it exists even where the
        // button never appears.
        currentMiniGame.Initialization();
        // The current world name is parsed as an integer and looked up in the allowed worlds.
        if (!_gameDataModel.duckShooterData.Worlds.Contains(int.Parse(WorldManager.instance.currentWorldName)))
        {
            Debug.LogWarning("mini game disable on this location");
            return;
        }
        if(User.instance.userLevel < _gameDataModel.duckShooterData.Level)
        {
            Debug.Log("MiniGameManager wait level " + _gameDataModel.duckShooterData.Level + " to start game");
            User.UserLvlUp += OnUserLevelUp;
            return;
        }
        
        InitTimer();
    }

    private void TimerEnd_OnTick()
    {
        // Before the start time, the button stays hidden and the tick handler stays hooked.
        if( UnixTime.instance.GetNowTime( ) < EventTimeManager.instance.timeFromServer.startTime)
        {
            NGUITools.SetActive(button, false);
            return;
        }
        // Shows the end time minus now; once now passes the end, the handler unhooks itself and
        // hides the button.
        timeLabel.text = TimeConverter.timeToDays(EventTimeManager.instance.androidEndTime - UnixTime.instance.GetNowTime());
        if (UnixTime.instance.GetNowTime() > EventTimeManager.instance.androidEndTime)
        {
            Timer.OnTick -= TimerEnd_OnTick;
            NGUITools.SetActive(button, false);
        }
    }

    private void InitTimer()
    {
        if (EventTimeManager.instance.IsTimeFromServerReady)
        {
            // Unhooks itself, so the server-ready event runs it only once.
            EventTimeManager.OnTimeFromServerReady -= InitTimer;
            timeLabel.text = TimeConverter.timeToDays(EventTimeManager.instance.androidEndTime - UnixTime.instance.GetNowTime());
            NGUITools.SetActive(button, true);
            // Removing before adding leaves one handler even if InitTimer runs again.
            Timer.OnTick -= TimerEnd_OnTick;
            Timer.OnTick += TimerEnd_OnTick;
        }
        else
        {
            EventTimeManager.OnTimeFromServerReady += InitTimer;
        }
    }

    public object GetSaveData()
    {
        if(currentMiniGame != null)
            return currentMiniGame.GetSave();
        return null;
    }

    public void OpenMiniGameWindow()
    {
        currentMiniGame.OpenWindow();
    }


    public void StartMiniGame()
    {
        if (OnStartMiniGame != null)
            OnStartMiniGame();
    }

    public void EndMiniGame()
    {
        if(OnEndMiniGame != null)
            OnEndMiniGame();
    }

    public void PauseMiniGame()
    {
        if (OnMininGamePause != null)
            OnMininGamePause();
    }

    /// <summary>
    /// Keeps waiting until the level reaches the requirement, then unhooks and starts the timer.
    /// </summary>
    private void OnUserLevelUp(int level)
    {
        if (User.instance.userLevel >= _gameDataModel.duckShooterData.Level)
        {
            User.UserLvlUp -= OnUserLevelUp;
            InitTimer();
        }
    }
}
