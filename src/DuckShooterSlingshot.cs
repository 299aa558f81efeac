/*
 * Drives a slingshot whose stone hangs on a spring joint; the player drags it with the pointer and
 * lets go to fire it. ClickDown makes the stone kinematic. While the press lasts, Update moves the
 * stone toward the pointer, no farther than MAX_DISTANCE from the joint's anchor, and places an
 * aim target opposite the sling. ClickUp restores physics and, for a pull longer than
 * MIN_DISTANCE, starts Release. Release frees the stone, turns the joint off after a short delay,
 * passes the stone to the stone spawner, takes one stone from stock and loads the next. Nothing
 * reacts until a stone has been given through GetStone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuckShooterSlingshot : MonoBehaviour
{
    /// <summary>
    /// Seconds the spring joint keeps pulling the freed stone before it is disabled.
    /// </summary>
    private const float RELEASE_TIME = 0.025f;
    private const float MAX_DISTANCE = 0.3f;
    private const float MIN_DISTANCE = 0.1f;
    /// <summary>
    /// The aim target is shown only while its local y is above this.
    /// </summary>
    private const float MAX_POSITION_Y = 50;
    private const int STONE_FOR_SLING_ID = 613;
  
    [SerializeField]
    private LineRenderer leftRubberLineRender, rightRubberLineRender;
    [SerializeField]
    private GameObject sling, target;
    [SerializeField]
    private DuckShooterStoneSpawner stoneSpawner;
    
    private DuckShooterStone slingshotStone;
    /// <summary>
    /// True between ClickDown and ClickUp; Update drags the stone only while it is set.
    /// </summary>
    private bool isClickDown; 
    public int StartLifes { set; get; }
  
    // Update is called once per frame
    void Update ()
    {
        if(slingshotStone != null)
        {
            UpdateLineRenderer();
            sling.transform.position = slingshotStone.GetRigidbody().position;

            if (isClickDown)
            {                
                MoveByMousePosition();
                MoveTarget();
            } 
        }   
    }
    
    /// <summary>
    /// Receives the press state and routes a press to ClickDown and a release to ClickUp.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            ClickDown();
        }
        else
        {
            ClickUp();
        }
    }
    
    public void ClickDown()
    {
        if(slingshotStone != null)
        {
            isClickDown = true;
            // Kinematic, so physics forces do not move the stone while the pointer sets its
            // position.
            slingshotStone.GetRigidbody().isKinematic = true;
            slingshotStone.transform.localScale = Vector3.one;
        }
    }
    
    public void ClickUp()
    {
        if (slingshotStone != null)
        {
            isClickDown = false;
            slingshotStone.GetRigidbody().isKinematic = false;
            // A pull of MIN_DISTANCE or less does not fire; the target is hidden either way.
            if (GetTruePosition())
                StartCoroutine(Release());
            NGUITools.SetActive(target, false);
            
        }
    }
    
    /// <summary>
    /// Called by the stone spawner to load a stone and put it in its start pose.
    /// </summary>
    public void GetStone(DuckShooterStone slingshotStone)
    {
        this.slingshotStone = slingshotStone;
        SetStartParametersForSlingshot();
    }
    
    public void StartLevel()
    {
        isClickDown = false;
        SetStartParametersForSlingshot();
    }

    private bool GetTruePosition()
    {
        // Converts the pointer through the UI camera into world space; the Vector2 drops z.
        Vector2 pos = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
       
        if (Vector3.Distance(pos, slingshotStone.GetSpringJointConnectRigidbody().position) > MIN_DISTANCE)
        {
            return true;
        }
        return false;
    }

    private void SetStartParametersForSlingshot()
    {
        if (slingshotStone != null)
        {
            SetLineRender();
            slingshotStone.GetComponent<UISprite>().color = Colors.HexToColor("FFFFFFFF");
            NGUITools.SetActive(slingshotStone.gameObject, true);
            // The start pose is local (-0.75, 1.1); the anchor rigidbody is then moved to the
            // stone, so the joint rests at this point.
            slingshotStone.transform.localPosition = new Vector3(-0.75f, 1.1f);
            sling.transform.localPosition = slingshotStone.transform.localPosition;
            slingshotStone.transform.localRotation = Quaternion.identity;
            // The loaded stone's position stays frozen until Release lifts the constraint.
            slingshotStone.GetRigidbody().constraints = RigidbodyConstraints2D.FreezePosition;
            slingshotStone.transform.localScale = Vector3.one;
            slingshotStone.GetSpringJoind().enabled = true;
            slingshotStone.GetSpringJointConnectRigidbody().transform.position = slingshotStone.transform.position;
            NGUITools.SetActive(slingshotStone.GetGameObject(), true);
            
        }
    }
    
    private void MoveByMousePosition()
    {
        Vector2 pos = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Clamps the drag: with the anchor at (0,0) and the pointer at (0.6,0), the distance 0.6
        // exceeds 0.3, so the stone goes to (0.3,0); a pointer at (0.2,0) is used as is.
        if (Vector3.Distance(pos, slingshotStone.GetSpringJointConnectRigidbody().position) > MAX_DISTANCE)
        {
            slingshotStone.GetRigidbody().position = slingshotStone.GetSpringJointConnectRigidbody().position + (pos - slingshotStone.GetSpringJointConnectRigidbody().position).normalized * MAX_DISTANCE;
        }
        else
        {
            slingshotStone.GetRigidbody().position = pos;
        }
        sling.transform.position = slingshotStone.GetRigidbody().position;
    }

    private void MoveTarget()
    {
        // Mirrors the sling, scaling x by 3.5 and y by 2.5; a sling at local (-10,-30) puts the
        // target at (35,75), which is shown because 75 > 50.
        target.transform.localPosition = new Vector3(-sling.transform.localPosition.x * 3.5f, -sling.transform.localPosition.y * 2.5f);
        if (target.transform.localPosition.y > MAX_POSITION_Y)
        {
            NGUITools.SetActive(target, true);
        }
        else
        {
            NGUITools.SetActive(target, false);
        }
    }

    private void CheckForShoot()
    {
        // Only writes this component's local position magnitude to the log.
        Debug.Log("curMagnitu: " + transform.localPosition.magnitude);        
    }
    
    private void SetLineRender()
    {
        UpdateLineRenderer();
        StartLineRenderer();
    }
    
    /// <summary>
    /// Point 1 of each rubber line is fixed at the line's own local position divided by 100.
    /// </summary>
    private void StartLineRenderer()
    {
        leftRubberLineRender.SetPosition(1, leftRubberLineRender.transform.localPosition / 100f);
        rightRubberLineRender.SetPosition(1, rightRubberLineRender.transform.localPosition / 100f);
    }
    
    /// <summary>
    /// Point 0 of each line follows the stone: a stone at local (0,0) gives left (-5.83,-8.418) and
    /// right (5.83,-8.418).
    /// </summary>
    private void UpdateLineRenderer()
    {
        leftRubberLineRender.SetPosition(0, new Vector3(slingshotStone.transform.localPosition.x * 0.17f - 5.83f, slingshotStone.transform.localPosition.y * 0.168f - 8.418f));
        rightRubberLineRender.SetPosition(0, new Vector3(slingshotStone.transform.localPosition.x * 0.17f + 5.83f, slingshotStone.transform.localPosition.y * 0.168f - 8.418f));
    }
    
    private void UpdateStoneScale()
    {

    }

    private IEnumerator Release()
    {
        // The second assignment replaces the first, leaving only rotation frozen so the joint can
        // pull the stone.
        slingshotStone.GetRigidbody().constraints = RigidbodyConstraints2D.None;
        slingshotStone.GetRigidbody().constraints = RigidbodyConstraints2D.FreezeRotation;
        yield return new WaitForSeconds(RELEASE_TIME);
        slingshotStone.GetSpringJoind().enabled = false;
        stoneSpawner.shootedSlingshotStones.Add(slingshotStone);
        // Keeps the fired stone, because the field is cleared and then refilled with the next
        // stone.
        var shootedSlingshotStone = slingshotStone;
        slingshotStone = null;
        // With stock already at zero, the purchase window opens and the mini game pauses before
        // one stone is taken.
        if(Stock.instance.GetMaterialCount(STONE_FOR_SLING_ID) == 0)
        {
            WindowManager.instance.helper.OpenPurchaseWindow(STONE_FOR_SLING_ID, WindowPriority.OverOtherWindows, null);
            MiniGameManager.instance.PauseMiniGame();
        }                 
        Stock.instance.Take(STONE_FOR_SLING_ID, 1, null);
        // EasySpawn loads the next stone through GetStone; the following call resets its pose
        // again.
        stoneSpawner.EasySpawn();
        SetStartParametersForSlingshot();
        float scale = shootedSlingshotStone.transform.localScale.x;
        // Shrinks the fired stone by 0.01 each frame until it reaches 0.35, about 65 frames from
        // scale 1. It stops sooner once IsReadyToReuse has frozen the stone with FreezeAll, which
        // equals this flag pair.
        while (scale > 0.35f && shootedSlingshotStone.GetRigidbody().constraints != (RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation))
        {
            scale -= 0.01f;
            shootedSlingshotStone.transform.localScale = new Vector3(scale, scale);
            yield return null;
        }
    }
}
