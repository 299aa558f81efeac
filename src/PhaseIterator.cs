/*
 * Schedules its own removal 0.4 seconds after being disabled; GetReward only destroys this
 * component.
 */
using UnityEngine;

public class PhaseIterator : MonoBehaviour
{
    void OnDisable()
    {
        Invoke("GetReward", 0.4f);
	}

    void GetReward()
    {
        Destroy(GetComponent<PhaseIterator>());
    }
}
