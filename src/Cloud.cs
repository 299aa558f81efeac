/*
 * Base behaviour for world clouds: it rescales them with the camera and shows or hides their
 * sprites and particles when the interface is switched. It also stacks their sorting orders and
 * gives them a periodic bob. OnEnable subscribes to the camera and interface events, and OnDisable
 * unsubscribes from them. Start applies an initial size from the camera's distance and a sorting
 * offset. The static helpers compute where a cloud sits above a building's tallest sprite. A
 * separate one-shot interface subscription lets subclasses detach when the interface turns off.
 */
using UnityEngine;
using System.Collections;

public class Cloud : MonoBehaviour , IClickable
{
    public ParticleSystem partycles;
    protected const float ITEM_INITIAL_SCALE = 1.0f;
    protected const float SCALE_MULTIPLIER = 0.75f;
    protected const float WORKER_PRODUCT_SCALE_MULTIPLIER = 0.9f;
    protected const float START_PARTICLE_SCALE = 3.5f;

    public enum CloudPos { BOTTOMCENTER, BOTTOMRIGHT, NULL };
    #region std

    /// <summary>
    /// When true, SetVisible leaves renderers and emission as they are.
    /// </summary>
    private bool isLocked = false;
    /// <summary>
    /// Guards SubscribeOnInterface so switchOffHandler is added at most once per instance.
    /// </summary>
    private bool isSubscribed = false;

    protected virtual void Start()
    {
        SelfScale(Camera.main.transform.localPosition.z);
        ChangeSortingOrder();
    }

    /// <summary>
    /// The events are tied to the enabled state, so a disabled cloud neither resizes nor reacts to
    /// interface switches.
    /// </summary>
    protected virtual void OnEnable()
    {
        EnabledCloud();
    }
    
    protected virtual void OnDisable()
    {
        DisabledCloud();
    }
    
    protected virtual void EnabledCloud()
    {
        CameraScale.OnCamera += Resize;
        InterfaceManager.OnInterfaceSwitch += SetVisible;
    }

    protected virtual void DisabledCloud()
    {
        CameraScale.OnCamera -= Resize;
        InterfaceManager.OnInterfaceSwitch -= SetVisible;
    }

    protected virtual void Resize(float scale)
    {
        // Camera steps are reduced to 57.375%; for example Resize(1.1) gives 0.631125 and a
        // particle start size of about 1.767.
        scale *= 0.57375f;

        // The sign of the current x scale is kept, so mirrored clouds stay mirrored after the
        // tween.
        Vector3 defaultScale = new Vector3(1.0f * Mathf.Sign(transform.localScale.x), 1.0f, 1.0f);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", defaultScale * scale, "time", 0.5f));
        if (partycles != null)
        {
            partycles.startSize = 2.8f * scale;
        }
    }

    public virtual void BlockCloud(bool locked)
    {
        isLocked = locked;
    }

    public virtual void SetVisible(bool isVisible)
    {
        // In the teaching phase, with cut-scene clouds enabled, clouds are forced visible whatever
        // the interface requested.
        if (WorldManager.instance.IsTeachPhase && BaseCutScene.cloudsEnabled)
        {
            isVisible = true;
        }

        if(!isLocked)
        {
            if (partycles != null)
            {
                ParticleSystem.EmissionModule em = partycles.emission;
                em.enabled = isVisible;
            }
            
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                spriteRenderer.enabled = isVisible;
            }
        }
        else
        {
            return;
        }
    }

    public virtual void ShowHideMaterial(bool show)
    {

    }

    public virtual void MouseUp()
    {
        return;
    }

    public virtual void MouseDown()
    {
        return;
    }

    /// <summary>
    /// Each run waits a random 10 to 20 seconds, bobs 0.5 up, then starts a fresh copy of itself.
    /// The loop lasts until Unity stops the object's coroutines.
    /// </summary>
    public virtual IEnumerator PunchPosition()
    {
        float randomTime = Random.Range(10f, 20f);
        yield return new WaitForSeconds(randomTime);
        iTween.PunchPosition(gameObject, iTween.Hash("y", 0.5, "time", 2));
        StartCoroutine(PunchPosition());
    }

    public virtual void FlyAway()
    {

    }

    protected void SubscribeOnInterface()
    {
        // The flag is never cleared, so once switchOffHandler has detached it a later call does
        // not re-subscribe.
        if (!isSubscribed)
        {
            InterfaceManager.OnInterfaceSwitch += switchOffHandler;
            isSubscribed = true;
        }
    }

    protected void switchOffHandler(bool enabled)
    {
        // It detaches only on the first switch to off; switching on leaves the subscription in
        // place.
        if (!enabled)
        {
            InterfaceManager.OnInterfaceSwitch -= switchOffHandler;
        }
    }

    /// <summary>
    /// This also removes the one-shot handler when the interface never switched off before
    /// destruction.
    /// </summary>
    protected virtual void OnDestroy()
    {
        InterfaceManager.OnInterfaceSwitch -= switchOffHandler;
    }

    #endregion

    #region Utils

    /// <summary>
    /// Maps the camera's distance to a size step: under 5 nothing is resized, then 0.9, 1.0, 1.1
    /// and 1.2 per unit band, and 1.3 from 9 on. For example z of -7.5 gives 7.5 and Resize(1.1).
    /// </summary>
    public void SelfScale(float cameraZPos)
    {
        cameraZPos = Mathf.Abs(cameraZPos);
        if (cameraZPos >= 5f && cameraZPos < 6f)
        {
            Resize(0.9f);
            return;
        }
        else if (cameraZPos >= 6f && cameraZPos < 7f)
        {
            Resize(1.0f);
            return;
        }
        else if (cameraZPos >= 7f && cameraZPos < 8f)
        {
            Resize(1.1f);
            return;
        }
        else if (cameraZPos >= 8f && cameraZPos < 9f)
        {
            Resize(1.2f);
            return;
        }
        else if (cameraZPos >= 9f)
        {
            Resize(1.3f);
            return;
        }
    }

    public static bool CheckCloud(SpriteRenderer _spriteRenderer)
    {
        if (_spriteRenderer == null)
        {
            return false;
        }
        string spriteRendererTag = _spriteRenderer.tag;
        if (spriteRendererTag == "Cloud" || spriteRendererTag == "AnimalCloud")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ADDITIONAL_ORDER is shared by all clouds, so each cloud that runs ChangeSortingOrder draws
    /// 10 orders above the previous one. The first gets +0 and the second +10.
    /// </summary>
    static int STEP = 10;
    static int ADDITIONAL_ORDER = 0;

    public virtual void ChangeSortingOrder()
    {
        // Inactive children are included so that later-activated sprites get the same offset.
        SpriteRenderer[] sMRendererArray = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer sMRenderer in sMRendererArray)
        {
            sMRenderer.sortingOrder += ADDITIONAL_ORDER;
        }
        ADDITIONAL_ORDER += STEP;
    }

    /// <summary>
    /// Returns a local position above the parent's tallest sprite, with x at the parent's capsule
    /// collider centre (or 0), plus the cloud's own offset from getCloudPos.
    /// </summary>
    public static Vector3 getTopOfSprite(GameObject parent, GameObject cloudGO, CloudPos cloudPosType)
    {
        Vector3 posToReturn = Vector3.zero;
        float height = 0.0f;

        CapsuleCollider buildingCollider = parent.GetComponent<CapsuleCollider>();
        float centerX = 0f;
        if (buildingCollider != null)
        {
            centerX = buildingCollider.center.x;
        }

        float tempHeight = height;

        SpriteRenderer[] Sprites = parent.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer _sprite in Sprites)
        {
            // Clouds and the replace bar are skipped so an existing cloud doesn't push the new one
            // higher.
            if (_sprite.gameObject.tag == "Cloud" || _sprite.gameObject.tag == "AnimalCloud" || _sprite.gameObject.tag == "ConfirmReplaceBar")
            {
                continue;
            }
            Sprite curSprite = _sprite.sprite;
            if (curSprite == null)
            {
                continue;
            }
            float curHeight = curSprite.bounds.max.y;
            // Sprites on a Unit count only their sprite bounds, while other sprites add their
            // local y.
            float coeff = _sprite.gameObject.GetComponent<Unit>() != null ? 0f : _sprite.transform.localPosition.y;
            curHeight += coeff;

            // tempHeight starts at 0, so sprites that end below the origin never lower the result.
            if (curHeight > tempHeight)
            {
                tempHeight = curHeight;
            }
        }

        height = tempHeight;
        

        // Centred clouds never sit lower than 0.5 even on a flat or empty parent.
        if (cloudPosType == CloudPos.BOTTOMCENTER && height < 0.5f)
        {
            height = 0.5f;
        }

        posToReturn = new Vector3(centerX, height, 0f);

        posToReturn += getCloudPos(cloudGO, cloudPosType);
        return posToReturn;
    }

    /// <summary>
    /// Returns the shift that places the cloud's bottom on the anchor point. minCloudY starts at 0,
    /// so only negative extents count. With BOTTOMCENTER and a sprite 2 high, the value is -0.5,
    /// giving y = 0.5. Only BOTTOMRIGHT uses the x shift.
    /// </summary>
    public static Vector3 getCloudPos(GameObject cloudGO, CloudPos posType)
    {
        Vector3 cloudPos = Vector3.zero;
        float minCloudY = 0.0f;
        float maxCloudX = 0.0f;
        if (posType == CloudPos.BOTTOMCENTER || posType == CloudPos.BOTTOMRIGHT)
        {
            // for cloud object
            if (cloudGO.GetComponent<Cloud>() != null)
            {
                SpriteRenderer[] cloudSprites = cloudGO.GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer _cloud in cloudSprites)
                {
                    Sprite curSprite = _cloud.sprite;
                    if (curSprite == null)
                    {
                        continue;
                    }
                    float curMinCloudY = posType == CloudPos.BOTTOMRIGHT ? curSprite.bounds.min.y : -(curSprite.bounds.size.y / 4);
                    if (curMinCloudY < minCloudY)
                    {
                        minCloudY = curMinCloudY;
                    }

                    float curMaxCloudX = curSprite.bounds.max.x;
                    if (curMaxCloudX > maxCloudX)
                    {
                        maxCloudX = curMaxCloudX;
                    }
                }
            }
        }

        float additionalX;
        // cloudGO must have a parent. The x shift points against the parent's x scale sign, so the
        // cloud stays on the same visual side when the parent is mirrored.
        if (cloudGO.transform.parent.transform.localScale.x > 0.0f)
        {
            additionalX = -maxCloudX;
        }
        else
        {
            additionalX = maxCloudX;
        }
        cloudPos = new Vector3(posType == CloudPos.BOTTOMRIGHT ? additionalX : 0.0f, -minCloudY, 0.0f);

        return cloudPos;
    }

    #endregion
}
