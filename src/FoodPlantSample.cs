/*
 * Shows a growing product on a unit: the progress bar fills each Timer.OnTick from remaining and
 * total time, and when time runs out it completes with particles and a punch animation. The
 * remaining time can be cut by TakeOffProductTime. A click selects the parent unit, Take removes
 * the object, and FlyAway sends it off along a three-point iTween path. Harvest, feed and plant
 * calls go to the parent unit's IHandCaller, while TakeHand does nothing. The StartTween coroutine
 * flies the item toward its top-panel icon and destroys it.
 */
using System.Collections;
using UnityEngine;

public class FoodPlantSample : Cloud, IHandCaller
{
	public ProgressBar progressBar;
	public GameObject background;

	public Sprite[] stage;

	private int sid;
	private Vector3 point;
	private RaycastHit hit;
	private Ray ray;
	private Vector3[] path;
	private Vector3 itemScale;
	public int leftTime;
	private int startTime;
	private int finishTime;
	private float allTime;
	private Transform cam;
	private Transform thisTransform;
	private Unit parentUnit;

	private bool turnOn = true;


	public int takeSid { get { return sid; } }

	protected override void Start()
	{
		if (parentUnit == null) { parentUnit = GetComponentInParent<Unit>(); }
		base.Start();

		thisTransform = transform;
		cam = Camera.main.transform;
	}

	/// <summary>
	/// allTime = finish - start and leftTime = finish - now. A finish in the past completes at once
	/// and never subscribes to ticks.
	/// </summary>
	public void Initialization(Unit unit, int sid, int startTime, int finishTime)
	{
		parentUnit = unit;
		this.sid = sid;
		this.startTime = startTime;
		this.finishTime = finishTime;
		progressBar.SwitchBar(true);
        if (sid == 4) {
            background.SetActive(false);
        } else {
            background.SetActive(true);
            background.GetComponent<SpriteRenderer>().sprite = stage[1];
        }
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);
		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		if (leftTime <= 0)
		{
			CompleteProduct();
			return;
		}
		// The collider stays off while the product is still growing.
		GetComponent<Collider>().enabled = false;
		Timer.OnTick += Tick;
	}

	public void TakeHand(int inSid)
	{

	}
	/// <summary>
	/// Removing Tick first stops later ticks from calling this again. Setting leftTime to 0 marks
	/// the product as complete.
	/// </summary>
	public void CompleteProduct()
	{
		Timer.OnTick -= Tick;
		leftTime = 0;
		progressBar.SwitchBar(false);
        background.SetActive(false);
		partycles.gameObject.SetActive(true);
		StartCoroutine(PunchPosition());
	}

    /// <summary>
    /// There is no lower bound. Example: allTime 60, leftTime 20 and boost 30 give leftTime -10 and
    /// progress about 1.17, which SetProgress clamps to 1; the next Tick then completes the
    /// product.
    /// </summary>
    public void TakeOffProductTime(int boostTime)
    {
        leftTime -= boostTime;
        SetProgress(1f - leftTime / allTime);
    }

	private void Tick()
	{
		if (leftTime > 0)
		{
			leftTime--;
			SetProgress(1f - leftTime / allTime);
		}
		else
		{
			CompleteProduct();
		}
	}

	/// <summary>
	/// Does nothing in replace mode. Otherwise it marks the parent unit as picked, sends it the
	/// click and plays a light-air particle on it.
	/// </summary>
	public override void MouseUp()
	{

		if (App.instance.replaceMode == true)
			return;

		RaycastThrow.Instance.pickedUnit = parentUnit.gameObject;
		parentUnit.Clicked();
		ParticleManager.instance.GenerateParticle(ParticleType.LightAir, parentUnit.transform, new Vector3(), 5, new Vector3());
	}

	private void SetProgress(float progress)
	{
		float newProgress = Mathf.Clamp01(progress);
		progressBar.SetProgress(newProgress);
	}


	public override void ShowHideMaterial(bool show)
	{
		background.GetComponent<SpriteRenderer>().enabled = show;
		GetComponent<SpriteRenderer>().enabled = show;
	}

	/// <summary>
	/// Only the bar changes; the stored leftTime stays as it was.
	/// </summary>
	public void RefreshTime(float leftTime)
	{
		float newProgress = 1f - leftTime / allTime;
		progressBar.SetProgress(newProgress);
	}

	/// <summary>
	/// Pushes point 3 units farther from zero on x, so the item travels past its target. The middle
	/// waypoint is random between the current position and point, and on completion iTween sends
	/// "Destroy" to the object.
	/// </summary>
	public override void FlyAway()
	{
		Timer.OnTick -= Tick;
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
			new Vector3(UnityEngine.Random.Range(thisTransform.localPosition.x, point.x), UnityEngine.Random.Range(thisTransform.localPosition.y, point.y), thisTransform.localPosition.z),
			new Vector3(point.x, point.y, point.z)
		};

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "oncomplete", "Destroy", "time", 1));
	}

	protected override void Resize(float scale)
	{
		if (sid == 4)
		{
			SelfResize(scale * WORKER_PRODUCT_SCALE_MULTIPLIER);
		}
		else {
			// Unlike FieldTileSample, this checks the Unit on the direct parent rather than among
			// the parent's children.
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
		Vector3 localScale = new Vector3(ITEM_INITIAL_SCALE * Mathf.Sign(transform.localScale.x), ITEM_INITIAL_SCALE, ITEM_INITIAL_SCALE);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", localScale * scale, "time", 0.5f));

		if (partycles != null)
		{
			partycles.startSize = START_PARTICLE_SCALE * scale;
		}
	}

	#region For Debug

	/// <summary>
	/// Leaves camera resizing first, so the scale tween below is the only thing setting scale
	/// during the flight.
	/// </summary>
	private IEnumerator StartTween()
	{
		CameraScale.OnCamera -= Resize;
		SubscribeOnInterface();

		GameObject magicPuff = GameObject.Instantiate(ParticleManager.instance.GetParticle(ParticleType.Misc), Vector3.zero, Quaternion.identity);
		magicPuff.transform.parent = transform;
		magicPuff.transform.localPosition = Vector3.zero;

		// The puff draws 5 sorting orders below the item on the item's layer. After that, every
		// particle system under the item, the puff included, moves to the "Cloud" layer along with
		// the sprite.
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

		// The screen position of the sid's top-panel icon is raycast onto the World layer. On a
		// miss, point keeps whatever value it held before.
		var temp = TopPanelBridge.UIPanel.GetPixelPosition((int)sid);

		ray = Camera.main.ScreenPointToRay(temp);
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("World")))
		{
			point = hit.point;
		}

		// A temporary object placed at point and parented to the camera turns the world hit into
		// camera-local coordinates. The item is reparented to the camera too, so the path is local
		// to it.
		GameObject go = new GameObject();
		go = Instantiate(go, point, Quaternion.identity);

		cam = Camera.main.transform;

		thisTransform.parent = cam;
		go.transform.parent = cam;
		point = go.transform.localPosition;
		itemScale = Vector3.one;

		// The target scale follows camera distance: |z| below 7 gives 0.7, 7 up to 9 gives 0.9,
		// and 9 or more gives 1.25. For example, z = -8 gives 0.9.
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

		// The middle waypoint is random between the current position and one unit short of the
		// target on x and y.
		path = new Vector3[]
		{
			new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z),
			new Vector3(UnityEngine.Random.Range(thisTransform.localPosition.x, point.x-1), UnityEngine.Random.Range(thisTransform.localPosition.y, point.y-1), thisTransform.localPosition.z),
			new Vector3(point.x, point.y, point.z)
		};

		SoundManager.Instance.PlaySingle("MaterialFly");

		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "path", path, "movetopath", false, "time", 2));
		iTween.ScaleTo(gameObject, iTween.Hash("scale", itemScale, "time", 4));
		// The object is destroyed when the 2-second move ends, before the 4-second scale tween
		// reaches itemScale.
		Destroy(gameObject, 2);
	}

	#endregion

	public void OnHarvest(int inSid) {
		parentUnit.GetComponent<IHandCaller>().OnHarvest(inSid);
	}

	public void OnFeed(int inSid) {
		parentUnit.GetComponent<IHandCaller>().OnFeed(inSid);
	}

	public void OnPlant(int inSid) {
		parentUnit.GetComponent<IHandCaller>().OnPlant(inSid);
	}

	/// <summary>
	/// Unsubscribes from ticks before destroying, so no pending tick reaches the removed object.
	/// </summary>
	public void Take () {
		Timer.OnTick -= Tick;
		Destroy(gameObject);
	}
		
	/// <summary>
	/// turnOn records the last state set. GetComponentInChildren checks this object before its
	/// children.
	/// </summary>
	public void turnOnOff(bool turn) {
		GetComponentInChildren<SpriteRenderer>().enabled = turn;
		GetComponentInChildren<SphereCollider>().enabled = turn;

		if (partycles != null) {
			partycles.gameObject.SetActive(turn);
		}

		turnOn = turn;
	}
}
