/*
 * Drives one worker card in the feeding window, bound to a TechnoController by Initialization. A
 * hungry worker shows the food requirement and a feed button that depends on stock. A Ready or
 * Crafting worker shows a fed tab with a progress bar and a timer that Tick counts down. The card
 * follows status changes and server time sync, listens to Stock only while hungry, and removes
 * these handlers in OnDestroy. Feeding takes the food from Stock, reports quest and achievement
 * progress and animates food flying to the outline.
 */
using UnityEngine;
using System.Collections;
using Workers;
using GameDataModel;
using System.Collections.Generic;
using System.Linq;
using CustomLogger;

namespace WorkerFeed
{
    public class WorkerFeedItem : MonoBehaviour, IWorkerFeedItem
    {
        [SerializeField] private GameObject flyingFood;
        [SerializeField] private TweenScale tooltipTweenScale;
        [SerializeField] private TweenAlpha tooltipTweenAlpha;
        [SerializeField] private UILabel phraseLabel;
        [SerializeField] private TweenRotation hammerTween;
        [SerializeField] private UIProgressBar progressBar;
        [SerializeField] private GameObject hungryTab;
        [SerializeField] private GameObject fedTab;
        [SerializeField] private TweenAlpha tweenAlpha;
        [SerializeField] private TweenScale tweenScale;
        [SerializeField] private TweenScale highlightTweenScale;
        [SerializeField] private UISprite personageIcon;
        [SerializeField] private UISprite progressBarSprite;
        [SerializeField] private UISprite foodOutlineSprite;
        [SerializeField] private UIButton feedButton;
        [SerializeField] private UIButton disabledFeedButton;
        [SerializeField] private UILabel feedButtonLabel;
        [SerializeField] private UILabel disabledButtonLabel;
        [SerializeField] private UILabel titleTimerLabel;
        [SerializeField] private UILabel timerLabel;
        [SerializeField] private UILabel foodRequireLabel;
        [SerializeField] private UILabel foodRequireCountLabel;

        /// <summary>
        /// Locale key shown by ShowTip, set through PharseLocaleKey.
        /// </summary>
        private string phrase = string.Empty;
        /// <summary>
        /// Start point for the flying food, set through FoodFlyFromPosition.
        /// </summary>
        private Vector3 _foodFlyFromPosition = Vector3.zero;

        /// <summary>
        /// Food item id to required amount, from the worker data.
        /// </summary>
        Dictionary<int, int> _foodsRequire;
        TechnoController _techno;
        /// <summary>
        /// Remaining time on the current timer; UpdateItem reloads it from the worker in Ready or
        /// Crafting, and each Tick lowers it by one.
        /// </summary>
        private int _timeLeft;

        WorkerStatus CurrentStatus
        {
            get
            {
                return _techno.Status;
            }
        }

        /// <summary>
        /// Must run before any other member, since they all read _techno. Applying the current
        /// status once makes tabs, Stock subscription and labels match the worker.
        /// </summary>
        public void Initialization(TechnoController techno)
        {
            _techno = techno;

            var data = _techno.TechnoData;
            _foodsRequire = data.GetFoodsDictionary();

            personageIcon.spriteName = data.Preview;
            SpriteManager.MakeSpritePerfect(personageIcon, 136, 138);

            TranslateLabels();
            UnixTime.OnServerTimeSync += UpdateItem;
            _techno.OnStatusSwitch += OnStatusSwitch;
            OnStatusSwitch(CurrentStatus);
            UpdateItem();
        }

        private void TranslateLabels()
        {
            foodRequireLabel.text = Lang.localeDictionary["flash:1504708221732"];
            feedButtonLabel.text = Lang.localeDictionary["flash:1494575779147"];
            disabledButtonLabel.text = Lang.localeDictionary["flash:1494575779147"];
            titleTimerLabel.text = Lang.localeDictionary["flash:1504708196580"];
        }

        /// <summary>
        /// When hungry, the feed button is active only when Stock holds every required food. The
        /// count label shows only the first pair, red while short; an empty dictionary gives the
        /// default pair, shown as 0/0. Ready and Crafting reload _timeLeft and redraw the bar.
        /// </summary>
        public void UpdateItem()
        {
            switch (CurrentStatus)
            {
                case WorkerStatus.Hungry:
                    feedButton.gameObject.SetActive(Stock.instance.CheckMaterial(_foodsRequire));
                    disabledFeedButton.gameObject.SetActive(!Stock.instance.CheckMaterial(_foodsRequire));

                    var foodPair = _foodsRequire.FirstOrDefault();
                    Color color =  Stock.instance.GetMaterialCount(foodPair.Key) < foodPair.Value ? Color.red : Color.white;
                    foodRequireCountLabel.color = color;
                    foodRequireCountLabel.text = string.Format("{0}/{1}", Stock.instance.GetMaterialCount(foodPair.Key), foodPair.Value);
                    break;

                case WorkerStatus.Ready:
                    _timeLeft = _techno.SatietyTimeLeft;
                    UpdateProgressBar();
                    break;

                case WorkerStatus.Crafting:
                    _timeLeft = _techno.CraftingTimeLeft;
                    UpdateProgressBar();
                    break;

                default:
                    ErrorStatusLog();
                    break;
            }
        }

        /// <summary>
        /// Stopping by name before starting restarts the 0.1 s delay on repeated presses; Unity
        /// stops a coroutine by string only if it was started by string.
        /// </summary>
        void OnPress(bool isDown)
        {
            if(isDown)
            {
                StopCoroutine("ShowTip");
                StartCoroutine("ShowTip");
            }
            else
            {
                StopCoroutine("HideTip");
                StartCoroutine("HideTip");
            }
        }

        IEnumerator ShowTip()
        {
            yield return new WaitForSeconds(0.1f);
            phraseLabel.text = Lang.localeDictionary[ PharseLocaleKey ];
            tooltipTweenAlpha.ResetToBeginning();
            tooltipTweenAlpha.PlayForward();
            tooltipTweenScale.ResetToBeginning();
            tooltipTweenScale.PlayForward(); 
        }

        IEnumerator HideTip()
        {
            yield return new WaitForSeconds(0.1f);
            tooltipTweenScale.PlayReverse();
            tooltipTweenAlpha.PlayReverse();
        }

        /// <summary>
        /// Once the satiety timer runs out on a Ready worker, the worker's own Tick is called. A
        /// value of exactly 0 stops counting; any other value drops by one and the bar is redrawn.
        /// </summary>
        public void Tick()
        {
            if(_timeLeft <= 0 && CurrentStatus == WorkerStatus.Ready) 
            {
                _techno.Tick();
            }

            if(_timeLeft.Equals(0))
                return;

            _timeLeft--;

            UpdateProgressBar();
        }

        /// <summary>
        /// The fill is the elapsed fraction: SatietyTime 600 with 150 left gives 0.75.
        /// Max(fullTime, 1) avoids dividing by zero, and any status other than Ready uses
        /// FullCraftingTime.
        /// </summary>
        void UpdateProgressBar()
        {
            int fullTime = CurrentStatus.Equals(WorkerStatus.Ready) ? 
                                                _techno.SatietyTime : 
                                                _techno.FullCraftingTime;

            progressBar.value = 1f - ((float)_timeLeft / Mathf.Max(fullTime, 1));
            UpdateTimerLabel();
        }

        void UpdateTimerLabel()
        {
            switch (CurrentStatus)
            {
                case WorkerStatus.Crafting:
                case WorkerStatus.Ready:
                    // Negative values are shown as 0.
                    timerLabel.text = TimeConverter.timeToString(Mathf.Max(0, _timeLeft));
                    break;

                default:
                    ErrorStatusLog();
                    break;
            }
        }

        /// <summary>
        /// Stock updates refresh the card only while hungry, where the buttons depend on stock.
        /// Ready and Crafting unsubscribe and show the fed tab. Any other status changes no tabs
        /// but still reaches UpdateItem.
        /// </summary>
        public void OnStatusSwitch(WorkerStatus newStatus)
        {
            switch (newStatus)
            {
                case WorkerStatus.Hungry:
                    Stock.SubscribeOnUpdate(UpdateItem);
                    hungryTab.SetActive(true);
                    fedTab.SetActive(false);
                    break;
                case WorkerStatus.Crafting:
                case WorkerStatus.Ready:
                    Stock.UnsubscribeOnUpdate(UpdateItem);
                    hungryTab.SetActive(false);
                    fedTab.SetActive(true);
                    SwitchTabInner(newStatus);
                    break;
            }
            UpdateItem();
        }

        void SwitchTabInner(WorkerStatus status)
        {
            switch (status)
            {
                case WorkerStatus.Crafting:
                    SetActiveHammer(true);
                    titleTimerLabel.text = Lang.localeDictionary["flash:1504708253420"];
                    progressBarSprite.spriteName = "GreenBigBar";
                    break;

                case WorkerStatus.Ready:
                    SetActiveHammer(false);
                    titleTimerLabel.text = Lang.localeDictionary["flash:1504708196580"];
                    progressBarSprite.spriteName = "Bar";
                    break;
            }    
        }

        /// <summary>
        /// Nothing happens unless Stock.TakeAll removes all the required food. The in-game
        /// achievement gets satiety in whole minutes by integer division: SatietyTime 150 gives 2.
        /// </summary>
        public void OnFeedButtonClick()
        {
            if(!Stock.instance.TakeAll(_foodsRequire, null))
                return;

            SoundManager.Instance.PlaySingle("Click");
            _techno.OnWorkerFeed();
            UpdateItem(); 

            QuestManager.instance.CheckAction("techno", "feed", 6, 1, 0.5f);
            GameServicesManager.instance.ReportAchievementProgress(AchievementType.FeedWorkers, "increase", 1, 0);

            // for ingame achievements
            var satietyTimerMin = _techno.SatietyTime / 60;
            IngameAchievementManager.SetIngameAchievementProgress("techno", "feed", 0, satietyTimerMin, true);

            StartCoroutine(SpawnFlyingFood());
        }

        IEnumerator SpawnFlyingFood()
        {
            // Spawns one piece per required unit of food id 6, 0.05 s apart. Each piece moves
            // through three points: the start, a point 40–60% of the way there shifted up or down
            // by up to 0.6, and the outline's world position.
            for(int i = 0; i < _foodsRequire[6]; i++)
            {
                int time = 2;
                var go = Instantiate( flyingFood, _foodFlyFromPosition, Quaternion.identity );
                var move = go.GetComponent<MiracleMove>();

                int side = 1;
                //Randomize direction for the middle point
                if(Random.Range( 0, 2 ) % 2 == 0)
                    side *= -1;

                move.path = new Vector3[] { 
                    _foodFlyFromPosition, 
                    Vector3.Lerp( _foodFlyFromPosition, foodOutlineSprite.transform.position, Random.Range( 0.4f, 0.6f ) ) + new Vector3( 0f, Random.Range( 0f, 0.6f ) * side, 0f ),
                    foodOutlineSprite.transform.position
                };
                move.StartMove();

                yield return new WaitForSeconds( 0.05f );
            }
        }

        /// <summary>
        /// Plays an empty-click sound and punches the food outline to 1.1 scale over 0.55 s. If the
        /// feed window is open, it also forwards the click there.
        /// </summary>
        public void OnBlockedFeedButtonClick()
        {
            SoundManager.Instance.PlaySingle( "EmptySpaceClick" );

            // Little punch
            iTween.PunchScale( foodOutlineSprite.gameObject, 
                    iTween.Hash( 
                        "x", 1.1f, 
                        "y", 1.1f, 
                        "time", 0.55f, 
                        "easetype", iTween.EaseType.easeOutElastic 
                    )
                );

            WorkerFeedWindow window = WindowManager.instance.GetWindow(WindowUtility.workerFeedWindow) as WorkerFeedWindow;
            if (window)
            {
                window.OnBlockedFeedButtonClick();
            }
        }

        void SetActiveHammer(bool isActive)
        {
            hammerTween.gameObject.SetActive(isActive);
            hammerTween.enabled = isActive;
        }

        /// <summary>
        /// onCompleteCallback resets and disables the highlight tween 3 s after it starts.
        /// </summary>
        public virtual void Highlight()
        {
            highlightTweenScale.ResetToBeginning();
            highlightTweenScale.PlayForward();
            StartCoroutine( onCompleteCallback() );
        }

        public IEnumerator onCompleteCallback()
        {
            yield return new WaitForSeconds(3.0f);
            highlightTweenScale.ResetToBeginning();
            highlightTweenScale.enabled = false;
        }

        public string PharseLocaleKey
        {
            get
            {
                return  phrase;
            }
            set
            {
                phrase = value;
            }
        }

        public Vector3 FoodFlyFromPosition
        {
            get
            {
                return _foodFlyFromPosition;
            }
            set 
            {
                _foodFlyFromPosition = value;
            }
        }

        public void PlayAppearAnimation()
        {
            tweenAlpha.enabled = true;
        }

        public void OnAlphaFinish()
        {
            tweenScale.enabled = true;
        }

        void ErrorStatusLog()
        {
            DebugLogger.Log( this, ("Status wrong! Such status in cases is not present: " + CurrentStatus), LogColor.red );
        }

        /// <summary>
        /// Removes every handler added by Initialization and OnStatusSwitch.
        /// </summary>
        void OnDestroy()
        {
            highlightTweenScale.ResetToBeginning();
            Stock.UnsubscribeOnUpdate(UpdateItem);
            UnixTime.OnServerTimeSync -= UpdateItem;
            _techno.OnStatusSwitch -= OnStatusSwitch;
        }
    }
}
