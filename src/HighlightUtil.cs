/*
 * Highlights one object at a time with a bobbing arrow, a yellow outline material, a star particle
 * circling its sprite, a raised sorting layer and a collider 1.5 times larger, then undoes these
 * effects after HIGHLIGHT_TIME seconds. All state is static. HighlightObject records the requested
 * effects and the values it replaces, and ImmediateReset reads those same fields to undo them.
 * That shared state is why a new highlight first resets the previous one.
 */
using System.Collections;
using UnityEngine;

public class HighlightUtil
{

    private static GameObject prevForward;
    /// <summary>
    /// ResetAll reads this when HighlightObject starts it, so a change only affects highlights
    /// started later.
    /// </summary>
    public static float HIGHLIGHT_TIME = 4;
    private static int underlayerSortingOrder = 3500;
    private static string UnderlayerLayerName = "OverUnits";
    private static string prevLayerName = string.Empty;
    private static int prevSortingOrder = 0;
    
    /// <summary>
    /// ImmediateReset shrinks the collider only while this is above zero and then sets it to 0, so
    /// a second reset without a new highlight does not divide the collider again.
    /// </summary>
    private static int lastRestCount=0;
    
    private static Coroutine currentResetCoroutine;

    private static Material base_mat;
    private static  Material outline_mat;
    private static GameObject particle;
    private static GameObject instantiateArrow;
    private static GameObject currentTarget;

    /// <summary>
    /// Effects of the latest highlight; ImmediateReset undoes only those marked here.
    /// </summary>
    private static bool withArrow;
    private static bool withColor;
    private static bool withParticle;
    private static bool overAll;
    private static bool increasedCollider;
    
    
    public static void HighlightObject(GameObject target, bool withArrow = true, bool withColor = true, bool withParticle = true,bool overAll = true,bool increasedCollider = true)
    {
        // The previous highlight is undone before the flags below change, because ImmediateReset
        // picks what to undo from them and restores the single saved sorting layer and material.
        if (currentResetCoroutine != null)
        {
            CoroutineManager.instance.StopCoroutine(currentResetCoroutine);
            ImmediateReset(currentTarget);
        }

        HighlightUtil.withArrow = withArrow;
        HighlightUtil.withColor = withColor;
        HighlightUtil.withParticle = withParticle;
        HighlightUtil.overAll = overAll;
        HighlightUtil.increasedCollider = increasedCollider;
        currentTarget = target;

        // A null target still clears the previous highlight and stores the new flags, but starts
        // no effects and no timed reset.
        if (target == null)
        {
            return;
        }
        if(withArrow)
            MarkWithArrow(target);

        if (withParticle)
        {
            WithParticle(target);
        }
     
        if (withColor)
        {
           WithColor(target);
        }
        
        if (overAll)
        {
            OverAll(target);
        }

        if (increasedCollider)
        {
            IncreaseCollider(target);
        }
       
        
       currentResetCoroutine = CoroutineManager.instance.StartCoroutine(ResetAll(target));
       lastRestCount++;
    }
    
 /// <summary>
 /// Only the object currently highlighted is reset early; any other target is ignored.
 /// </summary>
 public static void StopHightlight(GameObject target){
       if (target == currentTarget && currentResetCoroutine != null) {
			CoroutineManager.instance.StopCoroutine(currentResetCoroutine);
			ImmediateReset (currentTarget);
		}
	}
    
    
    /// <summary>
    /// A target without a Collider, or with one of another type such as MeshCollider, is left
    /// unchanged.
    /// </summary>
    public static void IncreaseCollider(GameObject target)
    {
        
        var collider = target.GetComponent<Collider>();
        if (collider is SphereCollider)
        {
            IncreaseSphereCollider(collider);
        }

        if (collider is BoxCollider)
        {
            IncreaseBoxCollider(collider);
        }

        if (collider is CapsuleCollider)
        {
            IncreaseCapsuleCollider(collider);
        }

       
        
    }

    /// <summary>
    /// Divides by the same 1.5 that IncreaseCollider multiplied by, e.g. a sphere radius of 0.5
    /// goes to 0.75 and back, and a box of (2, 1, 2) goes to (3, 1.5, 3) and back.
    /// </summary>
    public static void ResetCollider(GameObject target)
    {
        
        var collider = target.GetComponent<Collider>();
        var colliderType = collider != null ? collider.GetType() : null;
        if (collider is SphereCollider)
        {
            ResetSphereCollider(collider);
        }

        if (collider is BoxCollider)
        {
            ResetBoxCollider(collider);
        }

        if (collider is CapsuleCollider)
        {
            ResetCapsuleCollider(collider);
        }

        lastRestCount++;
       
        
    }


    private static void ResetSphereCollider(Collider collider)
    {
        (collider as SphereCollider).radius /= 1.5f;
    }
    
    private static void ResetBoxCollider(Collider collider)
    {
        (collider as BoxCollider).size = new Vector3((collider as BoxCollider).size.x/1.5f,(collider as BoxCollider).size.y/1.5f,(collider as BoxCollider).size.z/1.5f);
    }
    
    private static void ResetCapsuleCollider(Collider collider)
    {
        (collider as CapsuleCollider).radius/=1.5f;
        (collider as CapsuleCollider).height/=1.5f;
    }

    private static void IncreaseSphereCollider(Collider collider)
    {
        (collider as SphereCollider).radius *= 1.5f;
    }


    private static void IncreaseBoxCollider(Collider collider)
    {
        (collider as BoxCollider).size = new Vector3((collider as BoxCollider).size.x*1.5f,(collider as BoxCollider).size.y*1.5f,(collider as BoxCollider).size.z*1.5f);
    }
    
    private static void IncreaseCapsuleCollider(Collider collider)
    {
        (collider as CapsuleCollider).radius*=1.5f;
        (collider as CapsuleCollider).height*=1.5f;
    }


    /// <summary>
    /// Needs a SpriteRenderer on the target itself. The outline material from MaterialManager is
    /// one instance used for every highlight; it takes this sprite's _MainTex and a yellow tint
    /// before being assigned.
    /// </summary>
    private static void WithColor(GameObject target)
    {
        Material material = target.GetComponent<SpriteRenderer>().sharedMaterial;
        
        base_mat = material;
		outline_mat = MaterialManager.instance.outlineMaterial;
		Texture tex = base_mat.GetTexture ("_MainTex");
		outline_mat.SetTexture ("_MainTex", tex);
		outline_mat.color = new Color(1,1,0,1);
        target.GetComponent<SpriteRenderer> ().material = outline_mat;
    }


    /// <summary>
    /// Only one arrow is made at a time: an arrow already reported by TipsController stops the
    /// call, and a new arrow sets that flag.
    /// </summary>
    public static void MarkWithArrow(GameObject markObject)
    {
        if (TipsController.instance.HasArrow)
        {
            return;
        }

        // The arrow sits above the sprite's top in the object's local space, or at 0 without a
        // SpriteRenderer. verticalCenter is half the arrow's pixel height at 100 pixels per unit,
        // e.g. a 64-pixel arrow over a sprite top at 1.2 is placed at y = 1.52.
        float markY;
        SpriteRenderer g;
        if ((g = markObject.GetComponent<SpriteRenderer>()) != null)
        {
            markY = g.sprite.bounds.max.y;
        }
        else
        {
            markY = 0f;
        }
        instantiateArrow = new GameObject();
        instantiateArrow.name = "MarkArrow";
        var renderer = (SpriteRenderer) instantiateArrow.AddComponent(typeof(SpriteRenderer));
        renderer.material = MaterialManager.instance.fallingSpriteMaterial;
        renderer.sortingLayerName = "Cloud";
        renderer.sortingOrder = 32000;
        renderer.sprite = SpriteManager.instance.arrowSprite;
        float verticalCenter = renderer.sprite.textureRect.height/2f*0.01f;
        instantiateArrow.transform.parent = markObject.transform;
        instantiateArrow.transform.eulerAngles = new Vector3(-20f, 0, 0);
        instantiateArrow.transform.localPosition = new Vector3(0, markY + verticalCenter, 0);
        PunchPosition(instantiateArrow);
       instantiateArrow.AddComponent(typeof(ArrowMissionHelp));
       TipsController.instance.HasArrow = true;
    }
    
        
      public static void PunchPosition(GameObject punchObject)
	{
		Hashtable myArgs = new Hashtable ();
		myArgs.Add ("y", 1);
		myArgs.Add ("looptype", iTween.LoopType.loop);
		myArgs.Add ("time", 2.5f);
		iTween.PunchPosition (punchObject, myArgs);
	}

    /// <summary>
    /// The particle is parented to the first SpriteRenderer on the target or its children, keeping
    /// its local transform, and loops a linear 3-second trip round that sprite's bounds.
    /// </summary>
    public static void WithParticle(GameObject target)
    {
        
        particle = GameObject.Instantiate (ParticleManager.instance.GetParticle (ParticleType.YellowStarsSelection));
		var unit = target.transform.GetComponentInChildren<SpriteRenderer>();
		particle.transform.SetParent (unit.transform, false);
		particle.GetComponent<Renderer> ().sortingOrder = 3400;
		particle.GetComponent<Renderer> ().sortingLayerName = "Unit";
		Bounds b = unit.sprite.bounds;
		float off = -0.25f;
		// Corners run bottom-left, top-left, top-right, bottom-right and back, 0.25 below the
		// bounds' min z; bounds from (-1, 0) to (1, 2) give (-1,0), (-1,2), (1,2), (1,0), (-1,0).
		Vector3[] path = new Vector3[] {
			new Vector3(b.min.x, b.min.y , b.min.z + off),
			new Vector3(b.min.x, b.max.y , b.min.z + off),
			new Vector3(b.max.x, b.max.y , b.min.z + off),
			new Vector3(b.max.x, b.min.y , b.min.z + off),
			new Vector3(b.min.x, b.min.y , b.min.z + off)
		};
		iTween.MoveTo (particle, iTween.Hash ("islocal", true, "looptype", iTween.LoopType.loop, "path", path, "easetype", iTween.EaseType.linear, "movetopath", false, "time", 3));                        
		
	}
     public static void OverAll(GameObject target)
    {
        var unit = target.transform.GetComponentInChildren<SpriteRenderer>();
			prevLayerName = unit.sortingLayerName;
			prevSortingOrder = unit.sortingOrder;
			unit.sortingLayerName = UnderlayerLayerName;
                   unit.sortingOrder = underlayerSortingOrder;
    }
    
    // coroutine that resets the highlight after a certain amount of time
    public static IEnumerator ResetAll(GameObject target)
    {
        yield return new WaitForSeconds(HIGHLIGHT_TIME);
        ImmediateReset(target);
    }
    /// <summary>
    /// With a null target only the particle and arrow are destroyed, since the sorting, material
    /// and collider steps need the object.
    /// </summary>
    public static  void ImmediateReset(GameObject target)
    {
		for (int i = 0; i < 1; i++) {
					
						if (overAll&&target!=null) {

							var unit = target.transform.GetComponentInChildren<SpriteRenderer>();
							unit.sortingLayerName = prevLayerName;
							unit.sortingOrder = prevSortingOrder;
		
						}
					}
                    if  ( withParticle&& particle!=null)
		        	GameObject.Destroy (particle);
                    if (withArrow&&instantiateArrow!=null)
                        GameObject.Destroy (instantiateArrow);
                    if (withColor && target != null)
                    target.GetComponent<SpriteRenderer> ().material = base_mat;
                    
                    
                    if (increasedCollider && target!=null && lastRestCount>0)
                   { ResetCollider(currentTarget);
                    lastRestCount=0;
                   }
                   
                    particle = null;
        instantiateArrow = null;
    }
}
