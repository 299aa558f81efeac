/*
 * Shows a gift icon above the unit, plays a random animation every few seconds and queues the
 * promotion window when opened. The animation coroutine loops until Unity stops it with the
 * object.
 */
using System;
using System.Collections;
using UnityEngine;



public class CloudPromoter : Unit
{
    private enum AnimState
    {
        Stay = 1,
        Play
    }

    private Animator _animator;
    private AnimState _animState;

    public override void Start()
    {
        base.Start();
        _animator = GetComponent<Animator>();
        StartCoroutine(FurriAnimation());
        CreateBonusItem();
    }

    void CreateBonusItem()
    {
        GameObject Product = Instantiate(PrefabsManager.instance.bonusItem);
        Product.transform.parent = transform;
        // Icon height is 90 percent of the sprite height in pixels scaled by 0.01, e.g. 200 px
        // gives 1.8.
        var Height = GetComponent<SpriteRenderer>().sprite.rect.height * 0.01f*0.9f;
        Product.transform.localPosition = new Vector3(0, Height, 0);
        Product.transform.localEulerAngles = Vector3.zero;
        
        SpriteRenderer sr = Product.GetComponent<SpriteRenderer>();
        sr.sprite = SpriteManager.instance.GetMaterialSpriteByName("totem_lum_ico_gift");
    }

    void RandomlyChooseAnimState()
    {
        // The integer Range excludes its upper bound, so adding 1 makes both Stay (1) and Play (2)
        // possible.
        _animState = (AnimState) UnityEngine.Random.Range((int) AnimState.Stay, (int) AnimState.Play + 1);
    }

    float TimeToWait()
    {
        // The float Range includes both ends, so waits run from 3 to 10 seconds.
        return UnityEngine.Random.Range(3f, 10f);
    }

    IEnumerator FurriAnimation()
    {
        while (true)
        {
            RandomlyChooseAnimState();
            // Each pass fires exactly one animator trigger before waiting.
            switch (_animState)
            {
                case AnimState.Stay:
                {
                    _animator.SetTrigger("stay");
                    break;
                }
                case AnimState.Play:
                {
                    _animator.SetTrigger("play");
                    break;
                }
            }

            yield return new WaitForSeconds(TimeToWait());
        }
    }

    public override void Clicked()
    {
        base.Clicked();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        
        WindowManager.instance.AddWindowToQueue(WindowUtility.promotionWindow, WindowPriority.Normal);
    }
}
