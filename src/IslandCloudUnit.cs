/*
 * Handles a cloud covering part of an island. Rapid clicks are counted, and five clicks, each
 * within 1 s of the previous one, queue the territory help window. Each click restarts the
 * checkClick timer, which resets the count when 1 s passes without another click.
 */
using System.Collections;

using UnityEngine;

public class IslandCloudUnit : Unit
{
    private Island unitIsland;
    private string zoneId;

    private int numberClicks = 0;

    private bool _checkCoroutineStarted;

    private float CHECK_WAIT_CLICK = 1.0f;

    private SpriteRenderer thisSpriteRenderer;

    public override void Clicked()
    {
        if(_checkCoroutineStarted)
        {
            // StopAllCoroutines cancels the pending reset, so the 1 s window restarts from this
            // click.
            StopAllCoroutines();
            StartCoroutine(checkClick());
        }
        else
        {
            StartCoroutine(checkClick());
        }

        ++numberClicks;

        if(numberClicks == 5)
        {
            numberClicks = 0;
            WindowManager.instance.AddWindowToQueue(WindowUtility.territoryHelpWindow);
        }
    }

    public override bool OnHelp(object param)
    {
        base.OnHelp(param);
        return true;
    }

    public override void AfterPurchase()
    {
        InitializeCloud();
    }

    public override void Start()
    {
        base.Start();
        InitializeCloud();
    }

    private void InitializeCloud()
    {
        // Reads the zone id of the grid cell the cloud stands on and raises its sprite by 3
        // sorting orders.
        unitIsland = replace.unitIsland;        
        zoneId = unitIsland.grid[(int)replace.positionInGrid.x, (int)replace.positionInGrid.y].zoneId.ToString();
        thisSpriteRenderer = GetComponent<SpriteRenderer>(); 
        thisSpriteRenderer.sortingOrder += 3;
    }

    private IEnumerator DisappearCoroutine()
    {
        GetComponent<Collider>().enabled = false;
        float alpha = 1f;
        Color color = Color.white;
        Vector3 position = transform.localPosition;
        // Fades alpha by 0.5 per second, about 2 s from full, while drifting 1 unit per second to
        // a randomly chosen side, then destroys the parent.
        float direction = Random.Range(0, 1000) < 500 ? -1 : 1;       
        while (thisSpriteRenderer.color.a > 0)
        {
            thisSpriteRenderer.color = color;
            alpha -= 0.5f * Time.deltaTime;
            position.x += direction * Time.deltaTime;
            transform.localPosition = position;
            color.a = alpha;  
            yield return null;
        }
        Destroy(transform.parent.gameObject);
    }

    private IEnumerator checkClick()
    {
        _checkCoroutineStarted = true;
        yield return new WaitForSeconds(CHECK_WAIT_CLICK);
        _checkCoroutineStarted = false;
        numberClicks = 0;
    }
}
