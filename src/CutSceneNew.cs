/*
 * Plays a cut scene as an ordered list of steps, one act at a time. SetqID loads a scene's steps
 * into a static list shared by all instances, and StartCutScene must follow it. StartAction builds
 * the current step's act through CutSceneActCreator, subscribes StartNext to its OnComplete, and
 * runs it at once or waits for a custom event. Each completion calls StartNext, which raises the
 * index and calls StartAction again until the index passes the end and the scene ends. Rewind,
 * driven by an act's expire timer, moves the index and restarts from there.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using TutorialScripts.NewCutScene;

public class CutSceneNew : BaseCutScene
{
    private int currentAction;
    private IAct currentAct;
    public static bool logsEnabled = false;
    /// <summary>
    /// Static, so the list SetqID fills is the one StartCutScene plays; StartAction, StartNext and
    /// OnDestroy empty it when a scene ends.
    /// </summary>
    private static List<TutorialScripts.NewCutScene.BaseParameters> parametersList =
        new List<TutorialScripts.NewCutScene.BaseParameters>();
    /// <summary>
    /// Set in StartCutScene and cleared in EndScene; acts reach the running scene through
    /// CurrentScene.
    /// </summary>
    static CutSceneNew currentScene;
    public static CutSceneNew CurrentScene
    {
        get
        {
            return currentScene;
        }
    }
    /// <summary>
    /// On an unknown id it returns false and leaves cutScene and parametersList as they were.
    /// </summary>
    public static bool SetqID(int qID)
    {
        if (GameData.GetModel<GameDataModel.CutSceneDataModel_new>().Contains(qID))
        {
            cutScene = GameData.GetModel<GameDataModel.CutSceneDataModel_new>().GetCutScene(qID);
            parametersList = cutScene.parameters.ToList();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Space toggles the time scale to fast-forward a scene; any scale other than 10 becomes 10,
    /// and OnDestroy puts it back to 1.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if(logsEnabled)
            {
                Debug.Log("пропустили сцену");
                Debug.Log(parametersList.Count);
            }
            if (Time.timeScale == 10)
            {
                Time.timeScale = 1;
            }
            else
            {
                Time.timeScale = 10;
            }
        }
    }
    public override void StartCutScene()
    {
        currentScene = this;
        currentAction = 0;
        // A scene that was never loaded, or one with no steps, ends at once without creating any
        // act.
        if (cutScene == null || parametersList.Count == 0)
        {
            if (CutSceneNew.logsEnabled)
            {
                Debug.Log("сцена " + cutScene.ID + " действия закончились на старте катсцены");
                Debug.Log(parametersList.Count);
            }
            parametersList.Clear();
            EndScene();
            return;

        }
        StartAction();
    }

    private void StartAction()
    {
        // Reached after the last step. The scene detaches from the last act so that act no longer
        // calls StartNext, then it ends.
        if (currentAction >= parametersList.Count)
        {
            if (logsEnabled)
            {
                Debug.Log("сцена " + cutScene.ID + " действия закончились на старте действия");
            }
            if (currentAct != null)
            {
                currentAct.OnComplete -= StartNext;
            }
            parametersList.Clear();
            EndScene();
            return;
        }
        // Detaching the previous act before the next one is created means a later completion of
        // that act does not call StartNext again.
        if (currentAct != null)
        {
            currentAct.OnComplete -= StartNext;
        }
        // A step whose quest is already complete advances straight away. StartNext then recurses
        // through StartAction, and this call stops there.
        if (parametersList[currentAction].QID >= 0 && QuestManager.instance.IsComplete(parametersList[currentAction].QID))
        {
            StartNext();
            return;
        }
        currentAct = null;
        if (parametersList.Count > currentAction)
        {
            currentAct = CutSceneActCreator.CreateAct(parametersList[currentAction]);
        }

        if (logsEnabled)
        {
            Debug.Log("CUT SCENE " + cutScene.ID + "/" + currentAction + "  " + parametersList[currentAction].act);
        }
        // A null act means CreateAct had no case for this step's Acts value, so the step is
        // skipped.
        if (currentAct == null)
        {
            if (logsEnabled)
            {
                Debug.Log("null act");
            }
            StartNext();
            return;
        }
        currentAct.OnComplete += StartNext;
        // StartNext is already subscribed at this point, so a deferred act still advances the
        // scene when it finishes.
        if (parametersList[currentAction].customEvent == CutSceneEvents.None)
        {
            ExecuteCurrentAct();
        }
        else
        {
            waitForEvent(parametersList[currentAction].customEvent);
        }

    }

    /// <summary>
    /// Also serves as the OnAllUnitsLoad handler; it removes itself first, so one load event
    /// executes the act at most once.
    /// </summary>
    private void ExecuteCurrentAct()
    {
        UnitPool.OnAllUnitsLoad -= ExecuteCurrentAct;
        if (currentAction >= parametersList.Count)
        {
            Debug.LogError("Out of range in Cut scene");
            return;
        }
        currentAct.Execute(parametersList[currentAction]);
    }

    /// <summary>
    /// CurrentScene is cleared before the base cleanup, so the acts' null checks on CurrentScene
    /// see the scene as gone.
    /// </summary>
    public override void EndScene()
    {
        currentScene = null;
        base.EndScene();
    }


    #region NextHandling

    /// <summary>
    /// Called through each act's OnComplete. With three steps and currentAction 1, this raises the
    /// index to 2 and starts the last step. The next completion raises it to 3, and StartAction
    /// then ends the scene.
    /// </summary>
    private void StartNext()
    {
        if (currentAction >= parametersList.Count)
        {
            if (logsEnabled)
            {
                Debug.Log("сцена " + cutScene.ID + " действия закончились при запуске следующего");
            }
            parametersList.Clear();
            OnActCompleteHandler();
            EndScene();
            return;
        }
        if (CutSceneNew.logsEnabled)
            Debug.Log("////////////////////////////////////" + parametersList[currentAction].act + " incremented");
        currentAction++;

        StartAction();
    }
    #endregion
    /// <summary>
    /// Moves back actsNum - 1 steps and replays from there, after detaching the running act. The
    /// default of 1 replays the current step, and Rewind(3) at step 5 restarts step 3. BaseAct's
    /// expire timer passes -expireSkipNum, so expireSkipNum 2 gives Rewind(-2), actsNum -3, and a
    /// jump from step 5 to step 8.
    /// </summary>
    public void Rewind(int actsNum = 1)
    {
        if (!parametersList[currentAction].waitForNextActComplete)
        {
            OnActCompleteHandler();
        }
        currentAct.OnComplete -= StartNext;
        actsNum--;

        currentAction -= actsNum;
        ResetActCompleteHandler();
        StartAction();
    }

    /// <summary>
    /// For OnAllUnitsLoad, the act runs now if units are already loaded; otherwise
    /// ExecuteCurrentAct waits on UnitPool's event.
    /// </summary>
    private void waitForEvent(CutSceneEvents customEvent)
    {
        switch (customEvent)
        {
            case CutSceneEvents.OnAllUnitsLoad:
                if (UnitsManager.instance.isAllUnitsLoaded)
                {
                    ExecuteCurrentAct();
                }
                else
                {
                    UnitPool.OnAllUnitsLoad += ExecuteCurrentAct;
                }
                break;
        }
    }

    /// <summary>
    /// Handles the object being destroyed mid-scene. It detaches handlers, empties the shared step
    /// list, leaves the teaching phase and resets the time scale that Update may have raised.
    /// </summary>
    void OnDestroy()
    {
        UnitPool.OnAllUnitsLoad -= ExecuteCurrentAct;
        if (currentAct != null)
        {
            currentAct.OnComplete -= StartNext;
        }
        parametersList.Clear();

        // ошибка при выходе из игры
        if (WorldManager.instance != null)
        {
            WorldManager.instance.teachPhase = TeachPhase.NOT_TEACH;
        }
        currentSceneId = 0;
        Time.timeScale = 1;
    }

}
