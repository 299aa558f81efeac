/*
 * Spawns fireworks as NGUI children while enabled, in batches of random prefabs at random
 * positions with random pauses. Each spawn is recorded so OnDisable can destroy them all. OnEnable
 * starts the loop, and the stop-then-start in GenerateFirework keeps only one loop running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireworkLauncher : MonoBehaviour
{
    const string GENERATE_NAME = "GenerateFireworkCor";

    /// <summary>
    /// Min and max, in seconds, of the pause between batches; delayFromOneToAnother is the same for
    /// the pause after each firework.
    /// </summary>
    public Vector2 delay;
    public Vector2 delayFromOneToAnother;

    public GameObject[] fireworks;
    Transform thisTransform;

    List<GameObject> fireworkPoint;

    void Awake()
    {
        fireworkPoint = new List<GameObject>();
    }

    public void GenerateFirework()
    {
        thisTransform = transform;
        StopCoroutine(GENERATE_NAME);
        StartCoroutine(GENERATE_NAME);
    }

    public IEnumerator GenerateFireworkCor()
    {
        yield return new WaitForSeconds(0.5f);

        while (enabled)
        {
            // The bound is rolled again on each check, so a batch has at least one firework and
            // continues while the new roll, 1 to 3, exceeds i.
            for (int i = 0; i < Random.Range(1, 4); i++)
            {
                GameObject newFirework = NGUITools.AddChild(gameObject, fireworks[Random.Range(0, fireworks.Length)]);
                // Integer ranges: x from -500 to 499, y from 200 to 399.
                newFirework.GetComponent<Transform>().localPosition = new Vector3(Random.Range(-500, 500), Random.Range(200, 400), 0F);
                fireworkPoint.Add(newFirework);
                yield return new WaitForSeconds(Random.Range(delayFromOneToAnother.x, delayFromOneToAnother.y));
            }
            yield return new WaitForSeconds(Random.Range(delay.x, delay.y));
        }
    }

    void OnEnable()
    {
        GenerateFirework();
    }

    void OnDisable()
    {
        foreach (GameObject item in fireworkPoint)
        {
            if (item != null)
                Destroy(item);
        }
        fireworkPoint.Clear();
    }

}
