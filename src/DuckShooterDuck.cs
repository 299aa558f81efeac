/*
 * Drives one pooled flying target. UpdateObject launches it from a random side, with a speed equal
 * to the bird-data speed times the level factor. Update then moves it sideways until it passes the
 * border, and it hands itself back to the spawner by its slot index. A stone trigger shoots it,
 * shows a floating score label and raises DuckShooted with its data score. Pause, Continue, the
 * freeze coroutine and Shooted all overwrite speed, and tempSpeed holds the value to restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuckShooterDuck : DuckShooterObject
{
    /// <summary>
    /// A launch starts at x = ±830 and the flight ends once |x| reaches 850; boosters treat |x|
    /// under 650 as on screen.
    /// </summary>
    const int START_BORDER_POSITION_X = 830;
    const int MAX_BORDER_POSITION_X = 850;
    const int MAX_POSITION_IN_SCREEN = 650;
    const int MIN_BORDER_POSITION_Y = 50;
    const int MAX_BORDER_POSITION_Y = 300;
    const int MIN_OBJECT_SIZE = 60;
    const int MAX_OBJECT_SIZE = 100;
    const int SPEED_AFTER_SHOOT = 8;

    public static event System.Action<int> DuckShooted;

    private DuckShooterSpawner spawner;

    [SerializeField] private List<GameObject> fruits = new List<GameObject>();
    private DuckShooterFruit currentFruit;

    private float speed = default;
    private int moveDirection = default;

    private float delay = default;
    /// <summary>
    /// Slot index given by the spawner and handed back to it when the duck is freed.
    /// </summary>
    private int index = default;

    private int score = default;

    /// <summary>
    /// Speed to restore after a pause or freeze; written in UpdateObject and Pause.
    /// </summary>
    private float tempSpeed = default;
    private float freezeTime = default;

    private bool isCanFly = default;
    private int boosterSid = default;
    
    private void Awake()
    {
        // Integer Random.Range excludes the upper bound, so any index of the list can be picked.
        var randomFruit = Random.Range(0, fruits.Count);
        currentFruit = NGUITools.AddChild(gameObject, fruits[randomFruit]).GetComponent<DuckShooterFruit>();
    }

    void Start()
    {
        score = GetScore();
    }

    void Update()
    {
        if(isCanFly)
        {
            Fly();
        }
    }

    private void Fly()
    {
        // Side +1 starts at x = 830, and moveDirection times Vector3.left moves it toward negative
        // x; side -1 mirrors this. With speed 2 the step is 200 units per second, so the 1680-unit
        // crossing from 830 to -850 takes 8.4 seconds.
        if (Mathf.Abs(transform.localPosition.x) < MAX_BORDER_POSITION_X)
        {
            transform.localPosition += moveDirection * (Vector3.left * speed * 100) * Time.deltaTime;
        }
        else
        {
            // isCanFly is cleared after release so Update stops calling Fly and the duck is not
            // returned twice.
            spawner.AddToFreeObjects(this, index);
            isCanFly = false;
        }
    }

    public void UpdateObject(int objectIndex, DuckShooterSpawner spawner, int currentLevel)
    {
        this.spawner = spawner;
        isCanFly = true;
        animator.enabled = true;

        var tempSpeed = 0f;

        // The bird's base speed is looked up by sid; the last matching entry wins, and with no
        // match the speed stays 0.
        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData.Count; i++)
        {
            if(MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData[i].Sid == sid)
            {
                tempSpeed = MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData[i].Speed;
            }
        }

        // The level factor is stored as text and parsed with the invariant culture, so '.' is the
        // decimal separator on any device locale. For example, bird speed 2 and factor "1.5" give
        // speed 3.
        var levelSpeedIndex = float.Parse(MiniGameManager.instance.GetMiniGameData.duckShooterData.DuckShooterLevel[currentLevel].Speed, System.Globalization.CultureInfo.InvariantCulture);

        var randomSide = Random.value < 0.5 ? -1 : 1;
        // Integer Random.Range gives a size from 60 to 99.
        var randomSize = Random.Range(MIN_OBJECT_SIZE, MAX_OBJECT_SIZE);

        this.speed = tempSpeed * levelSpeedIndex;
        moveDirection = randomSide;
        index = objectIndex;
        this.tempSpeed = speed;

        // ShowTextScore may have moved the label to the parent, so it is hidden, reattached and
        // its tweens rewound for the new flight.
        NGUITools.SetActive(label.gameObject, false);
        label.transform.SetParent(transform);
        label.color = Colors.HexToColor("FF0000FF");
        tweenAlpha.ResetToBeginning();
        tweenPosition.ResetToBeginning();

        circleCollider.enabled = true;

        animator.SetBool("Shooted", false);        

        transform.localPosition = new Vector3(START_BORDER_POSITION_X * randomSide,
            Random.Range(MIN_BORDER_POSITION_Y, MAX_BORDER_POSITION_Y));

        transform.localScale = new Vector3(randomSize, randomSize);
        // Ducks starting on the right (moving left) are mirrored, and the fruit gets the same side
        // so its offset and flip match.
        spriteRenderer.flipX = randomSide > 0 ? true : false;

        currentFruit.UpdateFruit(this, randomSide);
    }

    public override void Shooted()
    {
        // A shot duck keeps flying at a fixed speed 8 (800 units per second) until Fly releases it
        // at the border. Disabling the collider stops a second stone from scoring it again, and
        // the fruit is made transparent and unhittable.
        speed = SPEED_AFTER_SHOOT;
        circleCollider.enabled = false;
        animator.SetBool("Shooted", true);
        currentFruit.GetComponent<SpriteRenderer>().color = Colors.HexToColor("#FFFFFF00");
        currentFruit.GetComponent<CircleCollider2D>().enabled = false;

    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Only a hit on the duck body scores here; the fruit's own trigger handles a hit on the
        // fruit.
        if(collider.tag == "DuckShooterStone")
        {
            Shooted();
            ShowTextScore();

            SoundManager.Instance.PlaySingle("DuckShooted");

            if(DuckShooted != null)
            {
                // The score is the value cached in Start from bird data.
                DuckShooted(score);
            }
        }
    }

    private void ShowTextScore()
    {
        // The label is moved to the duck's parent so it stays where the hit happened instead of
        // following the duck. It rises from 100 below that point to 100 above it.
        label.transform.SetParent(transform.parent.transform);
        label.transform.localScale = Vector3.one;
        label.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 100);
        tweenPosition.from = label.transform.localPosition;
        tweenPosition.to = new Vector3(transform.localPosition.x, transform.localPosition.y + 100);

        // The font size reuses this constant's value, 50.
        label.fontSize = MIN_BORDER_POSITION_Y;
        NGUITools.SetActive(label.gameObject, true);
        label.text = score.ToString();

        tweenAlpha.PlayForward();
        tweenPosition.PlayForward();
    }

    private int GetScore()
    {
        var score = default(int);

        // The last entry matching sid wins; with no match the score is 0.
        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData.Count; i++)
        {
            if(MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData[i].Sid == sid)
            {
                score = MiniGameManager.instance.GetMiniGameData.duckShooterBirdsData[i].ScoreCount;
            }
        }

        return score;
    }

    private void Pause()
    {
        // Speed is saved before zeroing so Continue can restore it. The freeze coroutine is
        // stopped so it cannot restore speed while paused.
        tempSpeed = speed;

        animator.enabled = false;
        speed = 0;

        StopCoroutine("FreezeDuck");
    }

    private void DefaultPosition()
    {
        // When the mini-game ends, the duck is parked at the right start edge and stopped. It is
        // returned to the pool only if not already there, so the free list gets no duplicate.
        transform.localPosition = new Vector3(START_BORDER_POSITION_X, Random.Range(MIN_BORDER_POSITION_Y, MAX_BORDER_POSITION_Y));
        animator.enabled = false;
        speed = 0;
        isCanFly = false;

        if (!spawner.freeDuckShooterObjects.Contains(this))
        {
            spawner.AddToFreeObjects(this, index);
        }
    }
    private void Continue()
    {
        speed = tempSpeed;
        animator.enabled = true;

        // Restarting FreezeDuck resumes any freeze time left. With none left it exits at once and
        // restores tempSpeed, or 1 if that is 0.
        StopCoroutine("FreezeDuck");
        StartCoroutine("FreezeDuck");
    }

    public bool IsDuckOnScreen()
    {
        // The bounds are strict, so an x of exactly ±650 counts as off screen.
        if(transform.localPosition.x < MAX_POSITION_IN_SCREEN && transform.localPosition.x > -MAX_POSITION_IN_SCREEN)
        {
            return true;
        }
        return false;
    }

    private void DuckShooterBooster_OnBoombFruit()
    {
        // The on-screen list is rebuilt before the membership test. Only an on-screen duck whose
        // fruit collider is still enabled (fruit not yet shot) loses its fruit.
        spawner.duckShooterObjectOnScreen.Clear();
        spawner.CheckDuckPosition();

        if (spawner.duckShooterObjectOnScreen.Contains(this) && currentFruit.GetComponent<CircleCollider2D>().enabled)
        {
            currentFruit.Shooted();
        }
    }

    private void DuckShooterBooster_OnFreezeDuck(float time)
    {
        // Freeze seconds add up, so a second booster during a freeze extends it.
        freezeTime += time;

        spawner.duckShooterObjectOnScreen.Clear();
        spawner.CheckDuckPosition();

        StopCoroutine("FreezeDuck");
        StartCoroutine("FreezeDuck");
    }

    private IEnumerator FreezeDuck()
    {
        var delay = new WaitForSeconds(1f);

        // Runs once per second while freezeTime >= 0: with freezeTime 3 it runs at 3, 2, 1 and 0,
        // then exits at -1. Only ducks in the on-screen list built when the booster fired are held
        // at speed 0; the others keep flying.
        while(freezeTime >= 0)
        {
            if (spawner.duckShooterObjectOnScreen.Contains(this))
            {
                speed = 0;
            }

            freezeTime--;
            yield return delay;
        }

        speed = tempSpeed;

        // A Pause during a freeze saves speed 0 into tempSpeed; falling back to 1 keeps such a
        // duck from staying still.
        if(speed == 0)
        {
            speed = 1;
        }
    }

    private void OnEnable()
    {
        // These handlers are removed in OnDisable, so disabled pooled ducks ignore pause, end,
        // start and booster events.
        MiniGameManager.instance.OnMininGamePause += Pause;
        MiniGameManager.instance.OnEndMiniGame += DefaultPosition;
        MiniGameManager.instance.OnStartMiniGame += Continue;
        DuckShooterBooster.OnFreezeDuck += DuckShooterBooster_OnFreezeDuck;
        DuckShooterBooster.OnBoomFruit += DuckShooterBooster_OnBoombFruit;

        // The night skin flag is applied again on every enable.
        gameObject.GetComponent<Animator>().SetBool("Night", DuckShooterMiniGame.IsNightSkin);
    }

    private void OnDisable()
    {
        MiniGameManager.instance.OnMininGamePause -= Pause;
        MiniGameManager.instance.OnEndMiniGame -= DefaultPosition;
        MiniGameManager.instance.OnStartMiniGame -= Continue;
        DuckShooterBooster.OnFreezeDuck -= DuckShooterBooster_OnFreezeDuck;
        DuckShooterBooster.OnBoomFruit -= DuckShooterBooster_OnBoombFruit;
    }
}
