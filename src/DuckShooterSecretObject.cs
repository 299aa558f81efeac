/*
 * A hidden bonus target. Start looks up its score by sid in duckShooterMaterialData. A trigger
 * contact from a collider tagged "DuckShooterStone" marks it shot, shows a floating "+score" label
 * and raises the static SecretObjectShooted event with that score. The shot state is an animator
 * bool that stays set until UpdateSecretObject clears it, and CheckObject resyncs it from the
 * collider.
 */
using UnityEngine;

public class DuckShooterSecretObject : DuckShooterObject
{
    private int score;

    /// <summary>
    /// Static, so one subscription hears hits on every secret object and receives the score of
    /// whichever one was shot.
    /// </summary>
    public static event System.Action<int> SecretObjectShooted;

    private void Start()
    {
        score = GetScore();
    }

    public override void Shooted()
    {
        // A bool rather than a trigger keeps the shot pose until it is cleared explicitly.
        animator.SetBool("Shooted", true);
        circleCollider.enabled = false;
        ShowTextScore();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Shooted disables the collider, so the same object reports at most one hit until
        // UpdateSecretObject re-enables it.
        if (collider.tag == "DuckShooterStone")
        {
            Shooted();
            if (SecretObjectShooted != null)
            {
                SecretObjectShooted(score);
            }
        }
    }

    public void UpdateSecretObject()
    {
        NGUITools.SetActive(label.gameObject, false);
        // Brings the label back under this object after ShowTextScore moved it to the parent.
        label.transform.SetParent(transform);
        tweenAlpha.ResetToBeginning();
        tweenPosition.ResetToBeginning();
        animator.SetBool("Shooted", false);
        circleCollider.enabled = true;
    }

    public void CheckObject()
    {
        // Sets the animator to match the collider: disabled means already shot.
        if (!circleCollider.enabled)
        {
            animator.SetBool("Shooted", true);            
        } else
        {
            animator.SetBool("Shooted", false);
        }
    }

    /// <summary>
    /// Returns ScoreCount of the last entry whose Sid equals sid, or 0 when none matches.
    /// </summary>
    private int GetScore()
    {
        int result = 0;

        for (int i = 0; i < MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData.Count; i++)
        {
            if (MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].Sid == sid)
            {
                result = MiniGameManager.instance.GetMiniGameData.duckShooterMaterialData[i].ScoreCount;
            }
        }

        return result;
    }

    private void ShowTextScore()
    {
        // The label goes under the parent because this object's localPosition is in the parent's
        // coordinates. For an object at (50, 20), the label rises from (50, -80) to (50, 120).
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

}
