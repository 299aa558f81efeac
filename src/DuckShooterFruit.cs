/*
 * A fruit carried by a duck can be shot on its own. UpdateFruit reattaches it to the duck for each
 * launch and restores its visuals. A stone hit detaches it, shoots the owning duck, shows a
 * "+score" label and raises FruitShooted with the material-data score. Duck.Shooted raises no
 * DuckShooted, so this path adds only the fruit's score.
 */
using UnityEngine;

public class DuckShooterFruit : DuckShooterObject
{
    public static event System.Action<int> FruitShooted;

    [SerializeField] private Vector3 fruitPosition;

    private int score = default;
    private DuckShooterDuck duck;

    void Start()
    {
        score = GetScore();

        gameObject.GetComponent<Animator>().SetBool("Night", DuckShooterMiniGame.IsNightSkin);
    }

    public void UpdateFruit(DuckShooterDuck duck, int randomSide)
    {
        // The duck is kept so Shooted can bring it down along with the fruit.
        this.duck = duck;

        transform.SetParent(duck.transform);
        transform.localScale = Vector3.one;

        animator.SetBool("Shooted", false);

        circleCollider.enabled = true;

        // The offset is mirrored along with the duck's flip: with fruitPosition (20, 5), a duck
        // from the right (side +1) places the fruit at (-20, 5).
        transform.localPosition = randomSide > 0 ? new Vector3(-fruitPosition.x, fruitPosition.y) : new Vector3(fruitPosition.x, fruitPosition.y);
        spriteRenderer.flipX = randomSide > 0 ? true : false;
        // Opaque white undoes the transparency that Duck.Shooted applies.
        spriteRenderer.color = Colors.HexToColor("FFFFFFFF");

        NGUITools.SetActive(label.gameObject, false);
        label.transform.SetParent(transform);
        tweenAlpha.ResetToBeginning();
        tweenPosition.ResetToBeginning();
    }

    public override void Shooted()
    {
        
        // The fruit moves to the duck's parent first, so it does not fly off with the shot duck
        // and the label lands at the fruit's spot.
        transform.SetParent(transform.parent.transform.parent);
        animator.SetBool("Shooted", true);        
        circleCollider.enabled = false;
        // Duck.Shooted also disables this collider again and makes this sprite transparent.
        duck.Shooted();
        ShowTextScore();

        SoundManager.Instance.PlaySingle("FruitShooted");

        if (FruitShooted != null)
        {
            FruitShooted(score);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "DuckShooterStone")
        {
            Shooted();
        }
    }

    private void ShowTextScore()
    {
        // The fruit's parent is now the duck's parent, so the label stays in place while it rises
        // 200 units.
        label.transform.SetParent(transform.parent.transform);
        label.transform.localScale = Vector3.one;
        label.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 100);
        tweenPosition.from = label.transform.localPosition;
        tweenPosition.to = new Vector3(transform.localPosition.x, transform.localPosition.y + 100);

        NGUITools.SetActive(label.gameObject, true);
        label.text = "+" + score.ToString();

        tweenAlpha.PlayForward();
        tweenPosition.PlayForward();
    }
    private int GetScore()
    {
        // The last material entry matching sid wins, otherwise 0; Start reads it once.
        int score = 0;

        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData.Count; i++)
        {
            if (MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].Sid == sid)
            {
                score = MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].ScoreCount;
            }
        }

        return score;        
    }

    private void DuckShooterBooster_OnBoomFruit()
    {
        
    }

    private void OnEnable()
    {
        DuckShooterBooster.OnBoomFruit += DuckShooterBooster_OnBoomFruit;
    }
    private void OnDisable()
    {
        DuckShooterBooster.OnBoomFruit -= DuckShooterBooster_OnBoomFruit;
    }
}
