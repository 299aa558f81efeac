/*
 * Polls a WebRequestResult every 0.1 seconds until its finish flag is set, then raises
 * CoroEventComplete with that result and destroys this component.
 */
using UnityEngine;

 public class CoroWaiting : MonoBehaviour
 {
    public delegate void CoroutineComplete(WebRequestResult result);
    public event CoroutineComplete CoroEventComplete;
    /// <summary>
    /// Run it with StartCoroutine on this component; a result whose finish flag never becomes true
    /// keeps it polling.
    /// </summary>
    public System.Collections.IEnumerator TrySentDataWebRequestCoro(WebRequestResult res)
    {
        while (!res.finish)
        {
            yield return new WaitForSeconds(0.1f);
        }
        OnCoroEventComplete(res);
    }
    protected virtual void OnCoroEventComplete(WebRequestResult result)
     {
        CoroutineComplete handler = CoroEventComplete;
        handler?.Invoke(result);
        Destroy(this); 
     } 
 }
