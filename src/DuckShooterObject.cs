/*
 * Shared base for shootable targets. Shooted fires the animator's "Shooted" trigger and disables
 * the collider, so the target cannot be hit again.
 */
using UnityEngine;

public abstract class DuckShooterObject : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public Animator animator;
    public CircleCollider2D circleCollider;
    [HideInInspector] public GameDataModel.DuckShooterData gameData;
    public UILabel label;
    public TweenPosition tweenPosition;
    public TweenAlpha tweenAlpha;
    public int sid;

    private void Awake()
    {
    }

    public virtual void Shooted()
    {
        animator.SetTrigger("Shooted");
        circleCollider.enabled = false;
    }
}
