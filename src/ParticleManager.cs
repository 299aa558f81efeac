/*
 * Spawns particle prefabs from a list indexed by ParticleType, parents them to sprites or UI
 * elements and sets their sorting so they draw over their target. One-off effects are recorded in
 * _usedPaticles. The per-character portrait effects run as coroutines that keep spawning shines
 * while _needEffect is true. CreateVisualEffects calls StopVisualEffects first, which destroys the
 * recorded particles, clears the flag and stops the stored coroutine, so a new character effect
 * replaces the previous one. Portrait positions are percentages of half the sprite's width and
 * height, converted by PercentToDistance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ParticleManager : MonoBehaviour
{
    /// <summary>
    /// Cached on first access via FindObjectOfType, which gives null if no ParticleManager is in
    /// the scene.
    /// </summary>
    private static ParticleManager _instance;
    public static ParticleManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<ParticleManager>();

            return _instance;
        }
    }

    /// <summary>
    /// Indexed by the integer value of ParticleType, so the list order in the Inspector must follow
    /// the enum order.
    /// </summary>
    [SerializeField]
    private List<GameObject> particlesPrefabs;

    /// <summary>
    /// Pairs of percentages, x of half width and y of half height, that MiraParticles turns into a
    /// local path for the spirit fires.
    /// </summary>
    [SerializeField]
    private Vector2[] spiritFirePath;

    /// <summary>
    /// The running character loop, kept so StopVisualEffects can stop it.
    /// </summary>
    IEnumerator _effectCoroutine;
    /// <summary>
    /// Loop condition for every character coroutine; clearing it ends a loop at its next check.
    /// </summary>
    bool _needEffect = false;

    /// <summary>
    /// Particles that StopVisualEffects destroys; shines spawned inside the coroutine loops are not
    /// added here, so it does not destroy them.
    /// </summary>
    readonly List<GameObject> _usedPaticles = new List<GameObject>();

    /// <summary>
    /// At most one move marker exists; Unity's overloaded == reports it null once Destroy has
    /// removed it, which allows the next one.
    /// </summary>
    GameObject marker;

    /// <summary>
    /// Returns null when the prefab slot is empty. The copy goes under particleParent's parent, not
    /// particleParent, with offset applied locally. For a UIButton it takes the button's world
    /// position and every child renderer gets order 500 + sortDifference. Otherwise children take
    /// the parent SpriteRenderer's layer, except Cloud-tagged ones, and its order plus
    /// sortDifference: order 10 with the default 5 gives 15. Non-button targets need a
    /// SpriteRenderer.
    /// </summary>
    public GameObject GenerateParticle(ParticleType type, Transform particleParent, Vector3 offset = default(Vector3), int sortDifference = 5, Vector3 rotate = default(Vector3))
    {
        if (!IsParticleLoaded(type))
        {
            return null;
        }

        GameObject particle = Instantiate(GetParticle(type));
        particle.transform.localEulerAngles = rotate;
        // Parent is set before localPosition so offset is measured in the parent's space.
        particle.transform.parent = particleParent.parent;
        particle.transform.localPosition = offset;

        ParticleSystem[] childs = particle.GetComponentsInChildren<ParticleSystem>();

        if (particleParent.GetComponent<UIButton>() != null)
        {
            particle.transform.position = particleParent.position;
            for (int i = 0; i < childs.Length; i++)
            {
                Renderer renderer = childs[i].GetComponent<Renderer>();
                renderer.sortingOrder = 500 + sortDifference;
            }

            _usedPaticles.Add(particle);

            return particle;
        }

        string sortingLayer = particleParent.GetComponent<SpriteRenderer>().sortingLayerName;
        int currOrder = particleParent.GetComponent<SpriteRenderer>().sortingOrder;

        for (int i = 0; i < childs.Length; i++)
        {
            Renderer renderer = childs[i].GetComponent<Renderer>();
            if (renderer.gameObject.tag != "Cloud")
                renderer.sortingLayerName = sortingLayer;
            renderer.sortingOrder = currOrder + sortDifference;
        }

        _usedPaticles.Add(particle);

        return particle;
    }

    /// <summary>
    /// Ignored while a marker still exists; a new one sits at position in parent's local space and
    /// is destroyed after 0.6 seconds.
    /// </summary>
    public void GenerateMoveMarker(Transform parent, Vector3 position)
    {
        if (marker != null)
            return;

        marker = Instantiate(PrefabsManager.instance.moveMarker);
        marker.transform.parent = parent;
        marker.transform.localPosition = position;
        marker.transform.localEulerAngles = new Vector3(0, 0, 0);

        Destroy(marker, 0.6f);
    }

    /// <summary>
    /// Places a scaled Stars effect under particleParent's parent at a fixed local offset and
    /// rotation; only the root renderer is sorted, at the sprite's order plus 5. It is not recorded
    /// in _usedPaticles.
    /// </summary>
    public void GenerateConstructParticle(Transform particleParent)
    {
        if (IsParticleLoaded(ParticleType.Stars))
        {
            GameObject particle = Instantiate(GetParticle(ParticleType.Stars), Vector3.zero, Quaternion.identity);
            particle.transform.parent = particleParent.parent;
            particle.transform.localPosition = new Vector3(0, -0.78f, 0);
            particle.transform.localEulerAngles = new Vector3(-60, 180, 180);
            particle.transform.localScale *= 1.42f;

            ParticleSystem childs = particle.GetComponent<ParticleSystem>();
            string sortingLayer = particleParent.GetComponent<SpriteRenderer>().sortingLayerName;
            int currOrder = particleParent.GetComponent<SpriteRenderer>().sortingOrder;

            Renderer renderer = childs.GetComponent<Renderer>();
            renderer.sortingLayerName = sortingLayer;
            renderer.sortingOrder = currOrder + 5;
        }
    }

    /// <summary>
    /// SetParent with false keeps the prefab's local values, so offset is relative to the sprite;
    /// only the root renderer gets sortingLayerName.
    /// </summary>
    public void GenerateParticleForSprite(ParticleType type, UIBasicSprite parentSprite, Vector3 offset = default(Vector3), string sortingLayerName = "OverUILayer")
    {
        if (IsParticleLoaded(type))
        {
            GameObject particle = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
            particle.transform.SetParent(parentSprite.transform, false);
            particle.transform.localPosition = offset;

            particle.GetComponent<Renderer>().sortingLayerName = sortingLayerName;
            _usedPaticles.Add(particle);
        }
    }

    //With UI2DSprite
    public void CreateVisualEffects(int character, UI2DSprite parentSprite, bool fullSize = true)
    {
        // Stopping first makes each call replace any earlier effect. Codes 2 and 7 share the
        // static smoke, 0, 1, 3, 4 and 5 start loops, and any other value leaves nothing running.
        StopVisualEffects();
        _needEffect = true;
        switch (character)
        {
            case 1: //Merry
                _effectCoroutine = MerryParticles(parentSprite, fullSize);
                StartCoroutine(_effectCoroutine);
                break;
            case 2: //Professor
                ProfessorParticles(parentSprite);
                break;
            case 3: //Jane
                _effectCoroutine = JaneParticles(parentSprite);
                StartCoroutine(_effectCoroutine);
                break;
            case 4: //Martin
                _effectCoroutine = MartinParticles(parentSprite, fullSize);
                StartCoroutine(_effectCoroutine);
                break;
            case 5: //Mira
                _effectCoroutine = MiraParticles(parentSprite, fullSize);
                StartCoroutine(_effectCoroutine);
                break;
            case 7: //Charlie
                ProfessorParticles(parentSprite);
                break;
            case 0:
                _effectCoroutine = OtterParticles(parentSprite, fullSize);
                StartCoroutine(_effectCoroutine);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Clearing _needEffect ends every loop at its next check, while StopCoroutine halts the stored
    /// one at once; _effectCoroutine keeps its old reference.
    /// </summary>
    public void StopVisualEffects()
    {
        if (_usedPaticles.Count > 0)
        {
            foreach (GameObject particle in _usedPaticles)
            {
                Destroy(particle);
            }
            _usedPaticles.Clear();
        }

        _needEffect = false;

        if (_effectCoroutine != null)
        {
            StopCoroutine(_effectCoroutine);
        }
    }

    /// <summary>
    /// Picks one of three star types each pass; the int Random.Range excludes its upper bound,
    /// giving indices 0 to 2. Only the white star's spot depends on fullSize. The float Range gives
    /// waits between 1.5 and 2.5 seconds.
    /// </summary>
    IEnumerator MerryParticles(UI2DSprite parentSprite, bool fullSize)
    {
        List<ParticleType> particles = new List<ParticleType>() { ParticleType.StarYellow, ParticleType.StarWhite, ParticleType.StarBlue };

        float width = parentSprite.width;
        float height = parentSprite.height;

        while (_needEffect)
        {
            ParticleType type = particles[UnityEngine.Random.Range(0, particles.Count)];

            GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
            shine.transform.parent = parentSprite.transform;

            switch (type)
            {
                case ParticleType.StarYellow:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, 16.1f), PercentToDistance(height, 24.1f));
                    break;
                case ParticleType.StarWhite:
                    if (fullSize)
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 3.9f), PercentToDistance(height, -6.9f));
                    else
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 15.4f), PercentToDistance(height, 47.8f));

                    break;
                case ParticleType.StarBlue:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, 6.6f), PercentToDistance(height, 38f));
                    break;
                default:
                    break;
            }

            shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.5f));
        }
    }

    /// <summary>
    /// One static smoke effect, recorded so StopVisualEffects removes it; width 300 puts it at x =
    /// 150 / 100 × -47.8 = -71.7.
    /// </summary>
    void ProfessorParticles(UI2DSprite parentSprite)
    {
        float width = parentSprite.width;
        float height = parentSprite.height;

        GameObject particle = Instantiate(GetParticle(ParticleType.ProfessorSmoke), Vector3.zero, Quaternion.identity);
        particle.transform.SetParent(parentSprite.transform, false);
        particle.transform.localPosition = new Vector2(PercentToDistance(width, -47.8f), PercentToDistance(height, 68.7f));
        particle.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
        _usedPaticles.Add(particle);
    }

    /// <summary>
    /// Same loop as MerryParticles, with fixed spots that do not depend on size.
    /// </summary>
    public IEnumerator JaneParticles(UI2DSprite parentSprite)
    {
        List<ParticleType> particles = new List<ParticleType>() { ParticleType.StarYellow, ParticleType.StarWhite, ParticleType.StarBlue };

        float width = parentSprite.width;
        float height = parentSprite.height;

        while (_needEffect)
        {
            ParticleType type = particles[UnityEngine.Random.Range(0, particles.Count)];

            GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
            shine.transform.parent = parentSprite.transform;

            switch (type)
            {
                case ParticleType.StarYellow:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, 23.9f), PercentToDistance(height, 29.9f));
                    break;
                case ParticleType.StarWhite:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, 82.5f), PercentToDistance(height, 69.9f));
                    break;
                case ParticleType.StarBlue:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, -5.6f), PercentToDistance(height, 93.3f));
                    break;
                default:
                    break;
            }

            shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.5f));
        }
    }

    /// <summary>
    /// Same loop; the yellow and blue spots switch with fullSize.
    /// </summary>
    public IEnumerator MartinParticles(UI2DSprite parentSprite, bool fullSize)
    {
        List<ParticleType> particles = new List<ParticleType>() { ParticleType.StarYellow, ParticleType.StarWhite, ParticleType.StarBlue };

        float width = parentSprite.width;
        float height = parentSprite.height;

        while (_needEffect)
        {
            ParticleType type = particles[UnityEngine.Random.Range(0, particles.Count)];

            GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
            shine.transform.parent = parentSprite.transform;

            switch (type)
            {
                case ParticleType.StarYellow:
                    if (fullSize)
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 28.3f), PercentToDistance(height, -14.5f));
                    else
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 0.9f), PercentToDistance(height, 25f));
                    break;
                case ParticleType.StarWhite:
                    shine.transform.localPosition = new Vector2(PercentToDistance(width, 52.2f), PercentToDistance(height, 72.7f));
                    break;
                case ParticleType.StarBlue:
                    if (fullSize)
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, -14.2f), PercentToDistance(height, 14.4f));
                    else
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, -35.4f), PercentToDistance(height, 49.1f));
                    break;
                default:
                    break;
            }

            shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.5f));
        }
    }

    /// <summary>
    /// The list holds only StarWhite, so only that case runs each pass; waits are 3 to 4 seconds.
    /// </summary>
    public IEnumerator OtterParticles(UI2DSprite parentSprite, bool fullSize)
    {
        List<ParticleType> particles = new List<ParticleType>() { ParticleType.StarWhite };

        float width = parentSprite.width;
        float height = parentSprite.height;

        while (_needEffect)
        {
            ParticleType type = particles[UnityEngine.Random.Range(0, particles.Count)];

            GameObject shine = Instantiate(GetParticle(type), Vector3.zero, Quaternion.identity);
            shine.transform.parent = parentSprite.transform;

            switch (type)
            {
                case ParticleType.StarYellow:
                    if (fullSize)
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 28.3f), PercentToDistance(height, -14.5f));
                    else
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, 0.9f), PercentToDistance(height, 25f));
                    break;
                case ParticleType.StarWhite:
                   shine.transform.localPosition = new Vector2(PercentToDistance(width, 4.916f), PercentToDistance(height, 75.75f));
                    break;
                case ParticleType.StarBlue:
                    if (fullSize)
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, -14.2f), PercentToDistance(height, 14.4f));
                    else
                        shine.transform.localPosition = new Vector2(PercentToDistance(width, -35.4f), PercentToDistance(height, 49.1f));
                    break;
                default:
                    break;
            }

            shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 4f));
        }
    }

    /// <summary>
    /// With fullSize, converts spiritFirePath to local points, sends two SpiritFire copies looping
    /// along it in 6 and 8 seconds and adds a still BlueLights effect, all recorded. It then spawns
    /// a blue star at one spot every 1.5 to 4.5 seconds while _needEffect holds.
    /// </summary>
    IEnumerator MiraParticles(UI2DSprite parentSprite, bool fullSize)
    {
        float width = parentSprite.width;
        int height = parentSprite.height;
        if (fullSize)
        {
            List<Vector3> localVectors = new List<Vector3>();
            foreach (Vector2 vector in spiritFirePath)
            {
                // A point (10, 20) on a 200 by 100 sprite becomes (10, 10).
                localVectors.Add(new Vector2(PercentToDistance(width, vector.x), PercentToDistance(height, vector.y)));
            }

            GameObject mainFire1 = Instantiate(GetParticle(ParticleType.SpiritFire), Vector3.zero, Quaternion.identity);
            mainFire1.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
            mainFire1.transform.SetParent(parentSprite.transform, false);
            _usedPaticles.Add(mainFire1);

            // islocal moves in the parent's space, matching the converted points; with looptype
            // loop each cycle restarts from the path's start.
            iTween.MoveTo(mainFire1, iTween.Hash(
                "islocal", true,
                "looptype", iTween.LoopType.loop,
                "path", localVectors.ToArray(),
                "easetype", iTween.EaseType.linear,
                "movetopath", false,
                "time", 6
            ));

            GameObject mainFire2 = Instantiate(GetParticle(ParticleType.SpiritFire), Vector3.zero, Quaternion.identity);
            mainFire2.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
            mainFire2.transform.SetParent(parentSprite.transform, false);
            _usedPaticles.Add(mainFire2);

            iTween.MoveTo(mainFire2, iTween.Hash(
                "islocal", true,
                "looptype", iTween.LoopType.loop,
                "path", localVectors.ToArray(),
                "easetype", iTween.EaseType.linear,
                "movetopath", false,
                "time", 8
            ));

            GameObject lightFire = Instantiate(GetParticle(ParticleType.BlueLights), Vector3.zero, Quaternion.identity);
            lightFire.transform.SetParent(parentSprite.transform, false);
            lightFire.transform.localPosition = new Vector2(PercentToDistance(width, 4.7f), PercentToDistance(height, -51f));
            _usedPaticles.Add(lightFire);
            lightFire.GetComponent<Renderer>().sortingLayerName = "OverUILayer";
        }

        // Runs whether or not fullSize is set.
        while (_needEffect)
        {
            GameObject shine = Instantiate(GetParticle(ParticleType.StarBlue), Vector3.zero, Quaternion.identity);
            shine.transform.parent = parentSprite.transform;
            shine.transform.localPosition = new Vector2(PercentToDistance(width, -7.6f), PercentToDistance(height, 59f));
            shine.GetComponent<Renderer>().sortingLayerName = "OverUILayer";

            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 4.5f));
        }
    }

    /// <summary>
    /// Percent of half the dimension, so 100 reaches half the size away. Width 200 and 16.1 give
    /// 100 / 100 × 16.1 = 16.1; height 400 and -6.9 give -13.8.
    /// </summary>
    float PercentToDistance(float distance, float percent)
    {
        return (distance / 2f) / 100 * percent;
    }

    /// <summary>
    /// Any exception from the lookup, such as an index past the list's end, is logged and answered
    /// with slot 0.
    /// </summary>
    public GameObject GetParticle(ParticleType type)
    {
        try
        {
            return particlesPrefabs[(int)type];
        }
        catch
        {
            CustomLogger.DebugLogger.Error(this, "Партикл не был добавен. Функция вернет пустой партикл (без анимации).");
            return particlesPrefabs[0];
        }
    }

    /// <summary>
    /// False only when the chosen slot, or slot 0 on fallback, is null.
    /// </summary>
    bool IsParticleLoaded(ParticleType type)
    {
        return GetParticle(type) != null;
    }

    /// <summary>
    /// ContextMenu lists the method in the component's Inspector menu as Update Particles.
    /// </summary>
    [ContextMenu("Update Particles")]
    public void LoadParticles()
    {
        
    }
}
