/*
 * Fades an object's sprites when their bottom reaches the lowest part of the main camera's view,
 * and restores them otherwise. While the object is visible, a coroutine checks every 0.2 seconds.
 * It starts toAlpha or fromAlpha by name, stopping the opposite one first so only one fade runs.
 * Fading out ends with the colliders disabled unless the Replace component is enabled; fading in
 * re-enables them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ViewportTrans : MonoBehaviour
{
    List<SpriteRenderer> rends;
    public Collider[] p_col;
    Replace replace;

    float yOffset = 0.05f;
    float minAlpha = 0.3f;

    float alphaSpeed = 2f;

    void Awake()
    {
        rends = new List<SpriteRenderer>(5);
        SpriteRenderer m_rend = this.GetComponent<SpriteRenderer>();
        
        if (m_rend != null)
            rends.Add(m_rend);

        SpriteRenderer[] children = this.GetComponentsInChildren<SpriteRenderer>();
        if (children != null)
        {
            foreach (SpriteRenderer sp in children)
                rends.Add(sp);
        }

        p_col = this.GetComponentsInChildren<Collider>();

        // Must be present, because toAlpha reads replace.enabled.
        replace = this.GetComponent<Replace>();
        // rends[0] is the reference for alpha and bounds, so at least one renderer is required.
        if (rends.Count == 0)
            throw new Exception("ViewportTrans: can't find \"SpriteRenderer\" component");
    }

    void checkViewPort()
    {
        // During the teach phase a faded object starts fading back in; the bottom check below
        // still runs afterwards.
        if(WorldManager.instance.IsTeachPhase)
        {
            float alpha = rends[0].color.a;
            if (alpha >= 1)
                return;

            StopCoroutine("toAlpha");
            StartCoroutine("fromAlpha");
        }

        Camera cam = Camera.main;
        Vector3 p = cam.WorldToViewportPoint(rends[0].bounds.min);
        // Fades out when the sprite's lower bound is below 5% of the view height and the camera is
        // more than one unit above its lower edge limit. Example: viewport y 0.02 with camera y 12
        // and EdgeYmin 10 fades out.
        if (p.y < yOffset && cam.transform.position.y > cam.gameObject.GetComponent<CameraControl>().edge.EdgeYmin + 1)
        {
            float alpha = rends[0].color.a;
            // A fade-out starts only from full opacity, so repeated checks don't restart one that
            // is running or finished.
            if (alpha < 1)
                return;

            StopCoroutine("fromAlpha");
            StartCoroutine("toAlpha");
        }
        else
        {
            float alpha = rends[0].color.a;
            // A fade-in starts only when alpha is below 1, for the same reason.
            if (alpha >= 1)
                return;

            StopCoroutine("toAlpha");
            StartCoroutine("fromAlpha");
        }
    }

    IEnumerator check()
    {
        // No check loop runs at all in the teach phase.
        if (WorldManager.instance.IsTeachPhase)
            yield break;

        while (true)
        {
            checkViewPort();
            yield return new WaitForSeconds(0.2f);
        }
    }

    void setAlphaAll(IEnumerable<SpriteRenderer> rs, float alpha)
    {
        foreach (SpriteRenderer r in rs)
        {
            Color col = r.color;
            col.a = alpha;
            r.color = col;
        }
    }

    IEnumerator toAlpha()
    {
        float alpha = rends[0].color.a;
        // At alphaSpeed 2, a fade from 1 to 0.3 takes about 0.35 seconds; the call after the loop
        // pins alpha at exactly minAlpha after any overshoot.
        while (alpha > minAlpha)
        {
            alpha -= Time.deltaTime * alphaSpeed;
            setAlphaAll(rends, alpha);
            yield return null;
        }
        setAlphaAll(rends, minAlpha);
        if(!replace.enabled)
        {
            if (p_col.Length > 0)
            {
                foreach (Collider col in p_col)
                    col.enabled = false;
            }
        }
    }

    IEnumerator fromAlpha()
    {
        float alpha = rends[0].color.a;
        while (alpha < 1)
        {
            alpha += Time.deltaTime * alphaSpeed;
            setAlphaAll(rends, alpha);
            yield return null;
        }
        // Pins full opacity, since the loop may overshoot 1.
        setAlphaAll(rends, 1); 
        if (p_col.Length > 0)
        {
            foreach (Collider col in p_col)
                col.enabled = true;
        }
    }

    void OnBecameVisible()
    {
        // Starting by name lets OnBecameInvisible stop it by the same name.
        StartCoroutine("check");
    }

    void OnBecameInvisible()
    {
        StopCoroutine("check");
    }
}
