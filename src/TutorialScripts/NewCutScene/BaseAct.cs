/*
 * Gives every cut-scene act a shared life cycle and defines the serialized data each step carries.
 * Execute stores the step's BaseParameters, and Init wires up quest completion, an optional expiry
 * timer that rewinds the scene, and two scene-wide flags. A subclass calls checkParalelComplete
 * early and checkSequenceComplete when its work ends. The check matching FinishType calls
 * Complete, optionally after TimerTime seconds. Complete applies tutorial side effects and invokes
 * OnComplete, and the component then removes itself at once or when BaseCutScene.OnActComplete
 * fires.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene
{
    public abstract class BaseAct : MonoBehaviour, IAct
    {
        protected BaseParameters parameters;
        /// <summary>
        /// CutSceneNew sets this to its StartNext; callHandler clears it after one invocation.
        /// </summary>
        System.Action onComplete;
        /// <summary>
        /// Set once a TimerTime delay starts and never reset. Both checks and the quest handler
        /// return early while it is set, so a second trigger cannot start another delay.
        /// </summary>
        private Coroutine currentCoroutine;
        private Coroutine expireCoroutine;

        public System.Action OnComplete
        {
            get { return this.onComplete; }
            set { this.onComplete = value; }
        }

        #region Delegates
        public virtual void Execute(BaseParameters parameters)
        {
            this.parameters = parameters;
            Init();
        }
        #endregion

        #region CompleteFunctions
        /// <summary>
        /// The closeWindow, hardTutorialComplete and softTutorialComplete effects run before
        /// OnComplete, so the next step is created after the world and user state have changed.
        /// </summary>
        protected void Complete()
        {
            if (parameters.closeWindow)
            {
                WindowManager.instance.StartCoroutine(WindowManager.instance.DelayedClose());
            }
            if (parameters.hardTutorialComplete)
            {
                WorldManager.instance.worldState = WorldState.MAIN_WORLD;
                UserController.instance.isTutorial = false;
                if (UserController.onHardTutorialComplete != null)
                {
                    UserController.onHardTutorialComplete();
                }
                SaveManager.instance.SaveGame();
            }
            if (parameters.softTutorialComplete)
            {
                if (UserController.onSoftTutorialComplete != null)
                {
                    UserController.onSoftTutorialComplete();
                }
            }
            callHandler();
        }

        /// <summary>
        /// Runs on every Execute, so each step overwrites BaseCutScene.cloudsEnabled and
        /// increasedHand with its own values rather than inheriting them from the step before.
        /// </summary>
        protected void Init()
        {
            if (parameters != null)
            {
                if (parameters.QID >= 0)
                {
                    QuestManager.OnQuestComplete += onQuestCompletemplete;
                }
                if (parameters.expireTime > 0)
                {
                    expireCoroutine = this.StartCoroutine(ExpireActTimer());
                }

                if (parameters.cloudsEnabled)
                {
                    BaseCutScene.cloudsEnabled = true;
                }
                else
                {
                    BaseCutScene.cloudsEnabled = false;
                }

                if (parameters.increasedHand)
                {
                    BaseCutScene.increasedHand = true;
                }
                else
                {
                    BaseCutScene.increasedHand = false;
                }

            }
        }

        /// <summary>
        /// Fires expireTime seconds after Execute unless SelfDestroy stops it first; see
        /// CutSceneNew.Rewind for how expireSkipNum maps to a jump.
        /// </summary>
        private IEnumerator ExpireActTimer()
        {
            yield return new WaitForSeconds(parameters.expireTime);
            CutSceneNew.CurrentScene.Rewind(parameters.expireSkipNum * -1);
        }

        /// <summary>
        /// Reacts only to this step's own quest and only while no delay is running. It unsubscribes
        /// and then goes through checkSequenceComplete, so for Paralel finish types it just stops
        /// listening.
        /// </summary>
        public virtual void onQuestCompletemplete(object sender, QuestEventArgs e)
        {
            if (e.QuestID == parameters.QID && currentCoroutine == null)
            {
                QuestManager.OnQuestComplete -= onQuestCompletemplete;
                checkSequenceComplete();
            }
        }

        /// <summary>
        /// Destroys only this component after the subclass hook runs; the GameObject it sits on,
        /// which may be the step's target, stays.
        /// </summary>
        public virtual void SelfDestroy()
        {
            QuestManager.OnQuestComplete -= onQuestCompletemplete;
            BaseCutScene.OnActComplete -= this.SelfDestroy;
            if (expireCoroutine != null)
            {
                StopCoroutine(expireCoroutine);
            }
            OnDestroyEvent();
            Destroy(this);
        }

        /// <summary>
        /// Unity also calls OnDisable when the component is destroyed or its object is deactivated,
        /// so the static handlers are removed whenever the act stops being active.
        /// </summary>
        public virtual void OnDisable()
        {
            QuestManager.OnQuestComplete -= onQuestCompletemplete;
            BaseCutScene.OnActComplete -= this.SelfDestroy;
        }


        /// <summary>
        /// With no subscriber, nothing is invoked and the act stays in place. Otherwise the act is
        /// destroyed at once, or kept until BaseCutScene.OnActComplete fires when
        /// waitForNextActComplete is set.
        /// </summary>
        private void callHandler()
        {
            if (CutSceneNew.logsEnabled)
                Debug.Log("//////////////////////////////////////////////////////////////" + parameters.act + " Complete");
            System.Action action = OnComplete;
            if (action != null)
            {
                action();
                if (parameters.waitForNextActComplete)
                {
                    BaseCutScene.OnActComplete += SelfDestroy;
                }
                else
                {
                    SelfDestroy();
                }
            }
            // After this, a repeated Complete still applies the tutorial flags but no longer
            // advances the scene.
            OnComplete = null;

        }
        #endregion

        #region Коды ожиданий

        /// <summary>
        /// Returns unless FinishType matches, tells the running scene the act is done unless
        /// waitForNextActComplete holds it, then completes now or after TimerTime seconds. For
        /// example, ParalelTimer with TimerTime 1.5 completes 1.5 s after the subclass's early
        /// call, while the act's own work may still be running.
        /// </summary>
        protected void checkParalelComplete()
        {
            if (parameters.FinishType != FinishTypes.Paralel && parameters.FinishType != FinishTypes.ParalelTimer)
                return;
            if (currentCoroutine != null)
                return;
            if (CutSceneNew.CurrentScene != null && !parameters.waitForNextActComplete)
            {
                CutSceneNew.CurrentScene.OnActCompleteHandler();
            }
            if (parameters.TimerTime > 0)
                currentCoroutine = StartCoroutine(delayedParalel());
            else
            {
                Complete();
            }
        }

        /// <summary>
        /// Sequence steps complete only once the subclass reports its work finished; Paralel steps
        /// already completed through checkParalelComplete and return here.
        /// </summary>
        protected void checkSequenceComplete()
        {
            if (parameters.FinishType != FinishTypes.Sequence && parameters.FinishType != FinishTypes.SequenceTimer)
                return;
            if (currentCoroutine != null)
                return;

            if (CutSceneNew.CurrentScene != null && !parameters.waitForNextActComplete)
            {
                CutSceneNew.CurrentScene.OnActCompleteHandler();
            }
            if (parameters.TimerTime > 0)
                currentCoroutine = StartCoroutine(delayedSequence());
            else
            {
                Complete();
            }
        }

        private IEnumerator delayedSequence()
        {
            yield return new WaitForSeconds(parameters.TimerTime);
            Complete();
        }

        private IEnumerator delayedParalel()
        {
            yield return new WaitForSeconds(parameters.TimerTime);
            Complete();
        }
        #endregion

        /// <summary>
        /// Subclass cleanup, run by SelfDestroy just before the component is destroyed.
        /// </summary>
        public abstract void OnDestroyEvent();
    }



    /// <summary>
    /// Acts cast this to their own subclass to read act-specific fields.
    /// </summary>
    [System.Serializable]
    public class BaseParameters
    {
        [SerializeField]
        public int order = -1;
        /// <summary>
        /// Runtime only: CutSceneActCreator fills it before Execute.
        /// </summary>
        [NonSerialized]
        public GameObject Target;
        [SerializeField]
        public int SID;
        [SerializeField]
        public int ID;
        /// <summary>
        /// -1 means no quest, so there is no quest subscription and no skip for already-completed
        /// quests.
        /// </summary>
        [SerializeField]
        public int QID = -1;
        [SerializeField]
        public string Name = string.Empty;
        /// <summary>
        /// Seconds between the completion check and Complete; 0 or less completes immediately.
        /// </summary>
        [SerializeField]
        public float TimerTime;
        /// <summary>
        /// Whole seconds; only values above 0 start the expiry timer.
        /// </summary>
        [SerializeField]
        public int expireTime = -1;
        [SerializeField]
        public int expireSkipNum = -1;
        [SerializeField]
        public Acts act;
        /// <summary>
        /// Picks which of checkParalelComplete and checkSequenceComplete completes the act.
        /// </summary>
        [SerializeField]
        public FinishTypes FinishType = FinishTypes.Sequence;
        [SerializeField]
        public bool closeWindow;
        [SerializeField]
        public bool hardTutorialComplete;
        [SerializeField]
        public bool softTutorialComplete;
        [SerializeField]
        public bool cloudsEnabled;
        [SerializeField]
        public bool increasedHand;
        /// <summary>
        /// Keeps the act alive after completion until BaseCutScene.OnActComplete fires, and
        /// suppresses the OnActCompleteHandler calls in both checks and in Rewind.
        /// </summary>
        [SerializeField]
        public bool waitForNextActComplete;
        /// <summary>
        /// None runs the act as soon as it is created; other values make CutSceneNew defer Execute
        /// until that event.
        /// </summary>
        [SerializeField]
        public CutSceneEvents customEvent;


        public void OnEnable()
        {

        }
    }
}
