/*
 * Shows a finished material beside a unit so it can be collected or sent off. Initialization sets
 * the sprite from sid and plays the particles and the punch animation at once. A click selects the
 * Unit found among the parent's children unless replace mode is on. Take hands count units of sid
 * to Treasures as a bonus at this position and then destroys the sample. FlyAway and StartTween
 * move it along three-point iTween paths, and SetVisible ignores visibility changes for sid 4
 * while turnOn is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaterialSample : Cloud
{
	/// <summary>
	/// Must be set before Initialization, which reads sid to choose the sprite.
	/// </summary>
	public int sid;
	public int count;
	private Vector3 point;
	private RaycastHit hit;
	private Ray ray;
	private Vector3[] path;
	private Vector3 itemScale;
	private Transform cam, thisTransform;
	private Unit parentUnit;

	/// <summary>
	/// Matters only for sid 4: SetVisible ignores every request while this is false.
	/// </summary>
	public bool turnOn = true;

	protected override void Start()
	{
		base.Start();
		thisTransform = transform;
		cam = Camera.main.transform;
	}

	public void Initialization(Unit unit, string formulaId, int leftTime)
	{
		parentUnit = unit;
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);

		partycles.gameObject.SetActive(true);
		StartCoroutine(PunchPosition());
	}

	public override void MouseUp()
	{

		if (App.instance.replaceMode == true)
			return;

		// The Unit is found through the parent's children, not through this object's parents.
		Unit e_TempUnit = transform.parent.GetComponentInChildren<Unit>();
		RaycastThrow.Instance.pickedUnit = e_TempUnit.gameObject;
		e_TempUnit.Clicked();
	}

	public void Take()
	{
		// The loot is a single sid-to-count entry. The coroutine runs on Treasures, so it keeps
		// running after this object is destroyed on the next line.
		Dictionary<int, int> loot = new Dictionary<int, int>();
		loot.Add(sid, count);
		Treasures.instance.StartCoroutine(
			Treasures.instance.InstantiateBonus(
					Treasures.instance.ConvertToTreasureFormat(loot),
					transform.position,
					true
			)
		);
		Destroy(gameObject);
	}

	#region Tween

	/// <summary>
	/// Pushes point 3 units farther out on x so the item flies past it. The middle waypoint is
	/// random, and iTween sends "Destroy" when the move completes.
	/// </summary>
	public override void FlyAway()
	{
		if (point.x > 0)
		{
			point.x += 3;
		}
		else 
		{
			point.x -= 3;
		}

		path = new Vector3[] 
		{ 
			new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z),
			new Vector3(UnityEngine.Random.Range(thisTransform.localPosition.x , point.x), UnityEngine.Random.Range(thisTransform.localPosition.y , point.y), thisTransform.localPosition.z), 
			new Vector3(point.x, point.y, point.z)
		};

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 1));
	}

	protected override void Resize(float scale)
	{
		// Sid 4 and parents with a "tree" Unit get the worker multiplier both here and inside
		// SelfResize.
		if (sid == 4)
		{
			SelfResize(scale * WORKER_PRODUCT_SCALE_MULTIPLIER);
		}
		else {
			if (transform.parent.GetComponent<Unit>().type == "tree")
			{
				SelfResize(scale * WORKER_PRODUCT_SCALE_MULTIPLIER);
			}
			else {
				SelfResize(scale);
			}
		}
	}

	private void SelfResize(float scale)
	{
		scale = scale * SCALE_MULTIPLIER * WORKER_PRODUCT_SCALE_MULTIPLIER * 0.85f;
		// The target keeps the sign of x scale so mirroring survives. Particle start size scales
		// by the same factor.
		Vector3 localScale = new Vector3(ITEM_INITIAL_SCALE * Mathf.Sign(transform.localScale.x), ITEM_INITIAL_SCALE, ITEM_INITIAL_SCALE);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", localScale * scale, "time", 0.5f));

		if (partycles != null)
		{
			partycles.startSize = START_PARTICLE_SCALE * scale;
		}
	}

	private IEnumerator StartTween()
	{
		// Stops camera resizing so it cannot fight the scale tween during the flight.
		CameraScale.OnCamera -= Resize;
		SubscribeOnInterface();

		GameObject magicPuff = GameObject.Instantiate(ParticleManager.instance.GetParticle(ParticleType.Misc), Vector3.zero, Quaternion.identity);
		magicPuff.transform.parent = transform;
		magicPuff.transform.localPosition = Vector3.zero;

		// The puff is first sorted 5 below the item, and then every particle system under the
		// item, puff included, moves to the "Cloud" layer.
		ParticleSystem[] partSyst = magicPuff.GetComponentsInChildren<ParticleSystem>();
		string layerName = transform.GetComponent<SpriteRenderer>().sortingLayerName;
		int sortingOrder = transform.GetComponent<SpriteRenderer>().sortingOrder;

		foreach (ParticleSystem p in partSyst)
		{
			p.GetComponent<Renderer>().sortingLayerName = layerName;
			p.GetComponent<Renderer>().sortingOrder = sortingOrder - 5;
		}

		partSyst = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in partSyst)
		{
			p.GetComponent<Renderer>().sortingLayerName = "Cloud";
		}
		GetComponent<SpriteRenderer>().sortingLayerName = "Cloud";

		yield return new WaitForSeconds(0.5f);

		// The sid's top-panel icon position is raycast onto the World layer. On a miss, point
		// keeps its earlier value.
		var temp = TopPanelBridge.UIPanel.GetPixelPosition((int)sid);

		ray = Camera.main.ScreenPointToRay(temp);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
		{
			point = hit.point;
		}

		// The temporary object under the camera converts the world hit point into camera-local
		// coordinates for the local path.
		GameObject go = new GameObject();
		go = Instantiate(go, point, Quaternion.identity);

		cam = Camera.main.transform;

		thisTransform.parent = cam;
		go.transform.parent = cam;
		point = go.transform.localPosition;
		itemScale = Vector3.one;

		// |z| below 7 gives 0.7, from 7 up to 9 gives 0.9, and 9 or more gives 1.25. For example,
		// z = -10 gives 1.25.
		float scaleZ = Mathf.Abs(cam.transform.localPosition.z);
		if (scaleZ < 7)
		{
			itemScale *= 0.7f;
		}
		else if (scaleZ >= 7 && scaleZ < 9)
		{
			itemScale *= 0.9f;
		}
		else if (scaleZ >= 9)
		{
			itemScale *= 1.25f;
		}

		Destroy(go);	
		
		path = new Vector3[] 
		{ 
			new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z),
			new Vector3(UnityEngine.Random.Range(thisTransform.localPosition.x, point.x - 1), UnityEngine.Random.Range(thisTransform.localPosition.y, point.y - 1), thisTransform.localPosition.z), 
			new Vector3(point.x, point.y, point.z) 
		};

		SoundManager.Instance.PlaySingle("MaterialFly");

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", 2));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", itemScale, "time", 4));
		// Destruction at 2 seconds ends the 4-second scale tween partway.
		Destroy(gameObject, 2);
	}
	#endregion

	#region new


	/// <summary>
	/// For sid 4 with turnOn false, both show and hide are ignored. Other sids always pass to the
	/// base.
	/// </summary>
	public override void SetVisible(bool isVisible)
	{
		if (sid == 4)
		{
			if (turnOn)
				base.SetVisible(isVisible);
		}
		else
		{
			base.SetVisible(isVisible);
		}
	}

	public void SetPos(GameObject parent)
	{
		// The bottom-centre point computed against parent becomes this object's local position.
		Vector3 pos = Cloud.getTopOfSprite(parent, gameObject, CloudPos.BOTTOMCENTER);
		this.transform.localPosition = pos;
	}
	#endregion
}
