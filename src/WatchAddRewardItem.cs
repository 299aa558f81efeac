/*
 * A reward card in the watch-ad window. Initialization shifts the card by its index, loads pool
 * data for the cinema unit and pre-rolls a material and amount from the current pool, respecting
 * per-material daily caps counted on the cinema. Click flips the card and, after a delay, reveals
 * and grants the reward; for the first two pools it also asks the window to reroll. Granting
 * raises the cinema's count for that material, adds the amount to Stock, spawns flying icons, then
 * resets and closes the window.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

public class WatchAddRewardItem : MonoBehaviour {

    public UISprite ChestSprite;
    public UI2DSprite itemSprite;
    public UILabel itemName;
    public GameObject particles;
    public GameObject substrate;

    public GameObject face;
    public GameObject back;

    [SerializeField]
    private TweenRotation tweenRotation;
    
    private const float _basicRotationTime = 0.13f;
    private const float _maxRotationTime = 0.2f;
    private const float _slowSpeed = 0.01f;
    private bool _isForward = false;
    private bool _enoughOfRotation = false;

    private GameDataModel.WatchAddData watchAddData;
    private List<int> materialsSeedsReachedGivedLimit = new List<int>();
    private int matSIDToGive;
    private int matAmountToGive;
    private WatchAddWindow.RewardPool curRewardPool;

    int generatorCounter = 0;
    /// <summary>
    /// Once more than this many rolls happen, GenerateRandomItem switches to the first-suitable
    /// pick, which resets the counter; this also bounds the recursion when capped materials keep
    /// being drawn.
    /// </summary>
    public static int GENERATOR_LIMIT_COUNT = 500;

    static int POS_OFFSET = -250;
    Vector3 posOffSet;

    [HideInInspector]
    public int itemNumber;

    public bool isShownFromSecondPool = false;
    public bool isThisItemRewarded = false;

    Cinema cinema;
    internal void Initialization(WatchAddWindow.RewardPool curRewardPool, int itemNumber, int unitSid, bool isWantedToMove = true) {
        cinema = UnitsManager.instance.FindBySid(unitSid) as Cinema;
        this.itemNumber = itemNumber;
        // The x offset is (2 - itemNumber) * -250: item 0 moves -500, item 2 stays, item 3 moves
        // +250.
        posOffSet = new Vector3((2 - itemNumber) * POS_OFFSET, 0, 0);
        if (isWantedToMove) {
            transform.localPosition += posOffSet;
        }
        this.curRewardPool = curRewardPool;
        watchAddData = GameData.GetModel<GameDataModel.WatchAddDataModel>().GetData(unitSid);

        // Each roll overwrites the chosen material and amount, so the last successful roll decides
        // the reward.
        for(int i = 0; i < 3; i++) {
            GenerateRandomItem();
        }

        itemName.text = Lang.localeDictionary["flash:1502357962520"];
    }

    void GenerateRandomItem() {
        generatorCounter++;
        if(generatorCounter > GENERATOR_LIMIT_COUNT) {
            SetFirstSuitableFromPool();
        } else {
            GenerateRandomUsingDistribution();
        }
    }

    bool CheckIfProbabilitySumIsOne() {
        int summ = 0;
        // The pool enum value minus one indexes currentPools, so a pool whose value is 1 reads
        // index 0. Drop chances are whole percents that must total exactly 100.
        foreach (var mat in watchAddData.currentPools[((int)curRewardPool) - 1].poolMaterials) {
            summ += mat.PercentDropChance;
        }
        return summ == 100? true : false;
    }

    void GenerateRandomUsingDistribution() {
        if (CheckIfProbabilitySumIsOne()) { 
            int summ = 0;
            // randInt is 0 to 99 and each material owns a band as wide as its PercentDropChance:
            // chances 50, 30 and 20 give bands 0-49, 50-79 and 80-99, so 62 picks the second.
            int randInt = UnityEngine.Random.Range(0, 100);
            foreach (var mat in watchAddData.currentPools[((int)curRewardPool) - 1].poolMaterials) {
                if (randInt >= summ && randInt < summ + mat.PercentDropChance) {
                    int curDropAmout = 0;
                    // Integer Random.Range excludes its maximum, so min 1 and max 5 yield 1 to 4.
                    matAmountToGive = UnityEngine.Random.Range(mat.MinOnceDrop, mat.MaxOnceDrop);
                    if (cinema.rewardedMaterialsCounts.TryGetValue(mat.SID, out curDropAmout)) {
                        // A material already given its daily maximum causes a full reroll through
                        // GenerateRandomItem, which counts toward the limit.
                        if (curDropAmout >= mat.MaxDropPerDayAmount) {
                            GenerateRandomItem();
                            return;
                        } else {
                            matSIDToGive = mat.SID;
                            break;
                        }
                    } else {
                        matSIDToGive = mat.SID;
                        break;
                    }
                }
                summ += mat.PercentDropChance;
            }
        } else {
            // On a bad total nothing is chosen and the previous material and amount stay.
            Debug.LogError("sum of probability from admin doesn`t equals 1");
            return;
        }
    }

    /// <summary>
    /// Takes the first material in pool order still under its daily cap. If every one is capped,
    /// the material stays as before while the amount holds the roll made for the last one.
    /// </summary>
    void SetFirstSuitableFromPool() {
        generatorCounter = 0;
        foreach (var mat in watchAddData.currentPools[((int)curRewardPool) - 1].poolMaterials) {
            int curDropAmout = 0;
            matAmountToGive = UnityEngine.Random.Range(mat.MinOnceDrop, mat.MaxOnceDrop);
            if (cinema.rewardedMaterialsCounts.TryGetValue(mat.SID, out curDropAmout)) {
                if (curDropAmout >= mat.MaxDropPerDayAmount) {
                    continue;
                } else {
                    matSIDToGive = mat.SID;
                    break;
                }
            } else {
                matSIDToGive = mat.SID;
                break;
            }
        }
    }

    public void Click() {
        // Third and fourth pools flip and reveal straight away, with buttons disabled first; the
        // third pool also asks the window to mark other items as not rewarded.
        if (curRewardPool == WatchAddWindow.RewardPool.Fourth || curRewardPool == WatchAddWindow.RewardPool.Third) {
            var watchAddWindow = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
            if (curRewardPool == WatchAddWindow.RewardPool.Third && watchAddWindow != null) {
                watchAddWindow.MakeAllSecondFirstItemNotRewarded();
            }
            if(watchAddWindow != null) {
                watchAddWindow.DisableButtons();
            }
            PlayRotationAnimation();
            StartCoroutine(ShowReward(0.75f));
        } else if (curRewardPool == WatchAddWindow.RewardPool.First || curRewardPool == WatchAddWindow.RewardPool.Second) {
            // For the first two pools the first click rerolls through the window for this
            // itemNumber, then flips and reveals. A later click, once isShownFromSecondPool is
            // set, runs GiveRewardItem at once without the flip.
            if (isShownFromSecondPool) {
                var watchAddWindow = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
                if (watchAddWindow != null) {
                    watchAddWindow.DisableButtons();
                }
                StartCoroutine(GiveRewardItem());
                return;
            }
            var watchAddWindow2 = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
            if (watchAddWindow2 != null) {
                watchAddWindow2.Reroll(true, itemNumber);
                watchAddWindow2.DisableButtons();
            }
            isShownFromSecondPool = true;
            PlayRotationAnimation();
            StartCoroutine(ShowReward(0.75f));
        }
    }

    IEnumerator EnableButton() {
        yield return new WaitForSeconds(0.8f);
        var watchAddWindow = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
        if (watchAddWindow != null) {
            watchAddWindow.EnableButtons();
        }
    }

    /// <summary>
    /// The wait (0.75 s from Click) lets the flip play before the chest is swapped for the reward
    /// sprite and name.
    /// </summary>
    IEnumerator ShowReward(float timeToWait) {
        yield return new WaitForSeconds(timeToWait);
        NGUITools.SetActive(ChestSprite.gameObject, false);
        NGUITools.SetActive(itemSprite.gameObject, true);
        itemSprite.sprite2D = SpriteManager.instance.GetSprite(matSIDToGive);
        itemSprite.depth = 20;
        itemName.text = Lang.GetTitle(matSIDToGive);
        StartCoroutine(GiveRewardItem());
    }



    void PlayRotationAnimation() {
        tweenRotation.ResetToBeginning();
        tweenRotation.PlayForward();
    }

    /// <summary>
    /// This per-material count on the cinema is what both roll methods compare with
    /// MaxDropPerDayAmount. The one-second pause runs only for cards not shown from the second
    /// pool.
    /// </summary>
    IEnumerator GiveRewardItem() {
        isThisItemRewarded = true;
        int dailyDropAmount = 0;
        if (cinema.rewardedMaterialsCounts.TryGetValue(matSIDToGive, out dailyDropAmount)) {
            cinema.rewardedMaterialsCounts[matSIDToGive]++;
        } else {
            cinema.rewardedMaterialsCounts.Add(matSIDToGive, 1);
        }
        Dictionary<int, int> matToAdd = new Dictionary<int, int>();
        matToAdd.Add(matSIDToGive, matAmountToGive);
        Stock.instance.AddAll(matToAdd);
        if (!isShownFromSecondPool) {
            yield return new WaitForSeconds(1f);
        }
        NGUITools.SetActive(itemSprite.gameObject, false);
        MakeFly();
        StartCoroutine(BootParticlesOverButton());
        var watchAddWindow = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
        if(watchAddWindow != null) {
            watchAddWindow.ResetWindow();
            // The window resets at once and closes two seconds later while icons and particles
            // still play; with no window found, nothing closes.
            yield return new WaitForSeconds(2f);
            watchAddWindow.CloseWindow(false);
        }
    }

    /// <summary>
    /// Same count and stock grant as GiveRewardItem, done at once without waits, particles or
    /// closing the window.
    /// </summary>
    public void HardGiveRewardItem() {
        int dailyDropAmount = 0;
        if (cinema.rewardedMaterialsCounts.TryGetValue(matSIDToGive, out dailyDropAmount)) {
            cinema.rewardedMaterialsCounts[matSIDToGive]++;
        } else {
            cinema.rewardedMaterialsCounts.Add(matSIDToGive, 1);
        }
        Dictionary<int, int> matToAdd = new Dictionary<int, int>();
        matToAdd.Add(matSIDToGive, matAmountToGive);
        Stock.instance.AddAll(matToAdd);
        NGUITools.SetActive(itemSprite.gameObject, false);
        MakeFly();
        var watchAddWindow = (WindowManager.instance.GetWindow(WindowUtility.watchAddWindow) as WatchAddWindow);
        if (watchAddWindow != null) {
            watchAddWindow.ResetWindow();
        }
    }

    void MakeFly() {
        Vector3 SCALE_FACTOR = new Vector3(1.6f, 1.6f, 1.6f);
        OverDepthItems.instance.SetActive(true);
        // One flying icon per unit of the amount, so an amount of 0 spawns none. Icons left of x =
        // -100 pass 1 to boom, others -1.
        for (int i = 0; i < matAmountToGive; i++) {
            GameObject ui = NGUITools.AddChild(OverDepthItems.instance.gameObject, PrefabsManager.instance.buyedItem);
            ui.transform.position = transform.position;
            ui.transform.localScale = SCALE_FACTOR;
            int rnd = 0;
            if (ui.transform.position.x < -100) {
                rnd = 1;
            } else {
                rnd = -1;
            }
            ui.GetComponent<CollectedItem>().sid = matSIDToGive;
            ui.GetComponent<CollectedItem>().achievement = true;
            NGUITools.SetActive(ui.GetComponent<CollectedItem>().shine, true);
            ui.GetComponent<CollectedItem>().StartCoroutine(
                ui.GetComponent<CollectedItem>().boom(true, Vector3.zero, 2.5f, rnd));
            OverDepthItems.instance.LastObjectSpawned(ui);
        }
    }

    /// <summary>
    /// Each call lengthens the tween by 0.01 s, and past 0.2 s the reward name is set. A call while
    /// playing forward swaps every visible side and plays back. A call while playing back stops the
    /// flip if the limit was passed and the face shows, restoring the 0.13 s duration; otherwise it
    /// plays forward again.
    /// </summary>
    public void RotateCard() {
        tweenRotation.duration += _slowSpeed;
        if (tweenRotation.duration > _maxRotationTime) {
            _enoughOfRotation = true;
            itemName.text = Lang.GetTitle(matSIDToGive);
        }

        if (_isForward) {
            NGUITools.SetActive(back, !back.activeSelf);
            NGUITools.SetActive(itemName.gameObject, !itemName.gameObject.activeSelf);
            NGUITools.SetActive(itemSprite.gameObject, !itemSprite.gameObject.activeSelf);
            NGUITools.SetActive(ChestSprite.gameObject, !ChestSprite.gameObject.activeSelf);
            NGUITools.SetActive(face, !face.activeSelf);
            tweenRotation.PlayReverse();
            _isForward = false;
        } else {
            if (_enoughOfRotation && face.activeSelf) {
                tweenRotation.duration = _basicRotationTime;
                _enoughOfRotation = false;
                return;
            } else {
                tweenRotation.PlayForward();
                _isForward = true;
            }
        }
    }

    /// <summary>
    /// true shows the particles for two seconds and then hides them; false does the reverse.
    /// </summary>
    IEnumerator BootParticlesOverButton(bool needParticles = true) {
        NGUITools.SetActive(particles, needParticles);
        yield return new WaitForSeconds(2f);
        NGUITools.SetActive(particles, !needParticles);
    }

    public void HighlightItemButtons() {
        // substrate is optional; its TweenScale restarts from the beginning.
        if (substrate != null) {
            substrate.SetActive(true);
            substrate.GetComponent<TweenScale>().ResetToBeginning();
            substrate.GetComponent<TweenScale>().PlayForward();
        }
    }
}
