/*
 * Replays the attached particle system on a repeating timer. The first replay comes after its
 * duration plus start delay, and later ones every 0.8 to 1.2 seconds.
 */
using System;
using UnityEngine;

public class ParticleRandomEmission : MonoBehaviour
{
    private ParticleSystem particle;
    
    private float curDurationTime = 1;
    private const float minDuration = .8f;
    private const float maxDuration = 1.2f;
    
    // Start is called before the first frame update
    void Start()
    {
        particle = GetComponent<ParticleSystem>();
        curDurationTime = particle.duration + particle.startDelay;

        // With a method group, this call resolves to InvokeProxy's Action-based extension.
        // CancelProxyInvoke can therefore stop the chain.
        this.Invoke(GenerateNewDuration, curDurationTime);

    }

    void GenerateNewDuration()
    {
        // The float overload of Random.Range includes both ends.
        curDurationTime = UnityEngine.Random.Range(minDuration, maxDuration);
        particle.Play();
        this.Invoke(GenerateNewDuration, curDurationTime);
    }

}
