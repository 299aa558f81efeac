/*
 * Wraps a particle system that can follow another transform. ShowParticle stores the target, and
 * HideParticle stops the effect and any running coroutines.
 */
using System.Collections;
using UnityEngine;

public class UIAttachedParticle : MonoBehaviour {

    public ParticleSystem ParticleSystem;

    private Transform _attachedTransform;

    public bool IsPlay {
        get {
            return ParticleSystem.isPlaying;
        }
    }

    public void ShowParticle(Transform attachedTransform)
    {
        _attachedTransform = attachedTransform;
        PlayParticle();
    }

    public void HideParticle()
    {
        StopParticle();
    }

    /// <summary>
    /// Copies the target's position at the end of each frame and never ends on its own.
    /// ShowParticle must have set the target first.
    /// </summary>
    public IEnumerator UpdateTransformChange()
    {
        while (true)
        {
            transform.position = _attachedTransform.transform.position;
            yield return new WaitForEndOfFrame();
        }
    }

    private void PlayParticle()
    {
    }

    private void StopParticle()
    {
        if (ParticleSystem.isPlaying)
        {
            ParticleSystem.Stop();
        }

        // Stops every coroutine running on this behaviour, including the UpdateTransformChange loop.
        StopAllCoroutines();
    }
}
