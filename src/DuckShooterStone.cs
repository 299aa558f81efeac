/*
 * Holds a slingshot stone's physics parts for the slingshot and tells when a fired stone has left
 * the play area. IsReadyToReuse, which the stone spawner polls, checks the local position against
 * four borders. Once the stone is past any of them, it freezes the stone, turns off its collider
 * and resets its scale and colour. ReuseStone turns the collider back on when the stone is loaded
 * again. Touching a trigger tagged "DuckShooter" also turns the collider off.
 */
using UnityEngine;

public class DuckShooterStone : MonoBehaviour
{
    /// <summary>
    /// Borders in local units; for example, a local y of 700 is above 650 and counts as out.
    /// </summary>
    private const int MAX_BORDER_UP_POSITION_Y = 650;
    private const int MAX_BORDER_DOWN_POSITION_Y = -300;
    private const int MAX_BORDER_RIGHT_POSITION_X = 710;
    private const int MAX_BORDER_LEFT_POSITION_X = -720;

    [SerializeField]
    private SpringJoint2D springJoint;
    [SerializeField]
    private Rigidbody2D stoneRigidbody,
                        startRigidbodyForSpringJointConnect;

    [SerializeField]
    private CircleCollider2D circleCollider;
    [SerializeField]
    private UISprite stoneSprite;

    public int stoneId;
    
    void Start()
    {
        // Starts kinematic, so physics does not move the stone before the slingshot changes this.
        stoneRigidbody.isKinematic = true;
        stoneSprite.color = Colors.HexToColor("FFFFFFFF");
    }
    
    public Rigidbody2D GetRigidbody()
    {
        return stoneRigidbody;
    }

    public SpringJoint2D GetSpringJoind()
    {
        return springJoint;
    }
    
    public Rigidbody2D GetSpringJointConnectRigidbody()
    {
        return startRigidbodyForSpringJointConnect;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public bool IsReadyToReuse()
    {
        if (transform.localPosition.y > MAX_BORDER_UP_POSITION_Y || transform.localPosition.y < MAX_BORDER_DOWN_POSITION_Y || transform.localPosition.x > MAX_BORDER_RIGHT_POSITION_X || transform.localPosition.x < MAX_BORDER_LEFT_POSITION_X)
        {
            // FreezeAll also ends the slingshot's shrinking loop, which waits for this constraint.
            stoneRigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
            circleCollider.enabled = false;
            transform.localScale = Vector3.one;
            stoneSprite.color = Colors.HexToColor("FFFFFFFF");
            return true;
        }
        return false;
    }
    
    public void ReuseStone()
    {
        stoneSprite.color = Colors.HexToColor("FFFFFFFF");
        circleCollider.enabled = true;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.tag == "DuckShooter")
        {
            circleCollider.enabled = false;
            
        }
    }
}
