/*
 * Shows a timed product above a unit. A progress bar and countdown text advance once per
 * Timer.OnTick until the finish time; then the bar and background hide, particles turn on and a
 * punch animation plays. Initialization must be given the unit, the sid and the start and finish
 * Unix times, and it completes at once if the finish has already passed. Any RaycastThrow
 * mouse-down, on empty space, a unit or the hand, destroys the tile, and OnDestroy drops every
 * subscription. TakeHand is forwarded to the parent unit's IHandCaller.
 */
using UnityEngine;

public class FieldTileSample : Cloud, IHandCaller {
	public ProgressBar progressBar;
	public GameObject background;
	public GameObject text;
	private TextMesh textMesh;
	public SpriteRenderer itemSprite;

	public Sprite[] stage;

	private int sid;
	public int leftTime;
	private int startTime;
	private int finishTime;
	private float allTime;

	private Transform cam;
	private Transform thisTransform;
	private Unit parentUnit;

	private bool turnOn = true;


	public int takeSid { get { return sid; } }

	/// <summary>
	/// All three mouse-down events are subscribed before base.Start. parentUnit falls back to the
	/// nearest Unit above this object when Initialization has not set one.
	/// </summary>
	protected override void Start () {
		RaycastThrow.OnMouseDownEmpty += this.MouseDown;
		RaycastThrow.OnMouseDownUnit += this.MouseDown;
		RaycastThrow.OnMouseDownHand += this.MouseDown;
		if (parentUnit == null) { parentUnit = base.GetComponentInParent<Unit>(); }
		base.Start();

		thisTransform = transform;
		cam = Camera.main.transform;
	}

	public void Initialization(Unit unit, int sid, int startTime, int finishTime) {
		parentUnit = unit;
		this.sid = sid;
		this.startTime = startTime;
		this.finishTime = finishTime;
		progressBar.SwitchBar(true);
        // Sid 4 gets no background. Any other sid shows stage[1], so stage needs at least two
        // entries.
        if (sid == 4) {
            background.SetActive(false);
        } else {
            background.SetActive(true);
            background.GetComponent<SpriteRenderer>().sprite = stage[1];
        }
		GetComponent<SpriteRenderer>().sprite = SpriteManager.instance.GetSprite(sid);
		// Example: start 100, finish 160 and now 130 give allTime 60 and leftTime 30; the next
		// tick then sets progress 1 - 29/60, about 0.52.
		allTime = finishTime - startTime;
		leftTime = finishTime - UnixTime.instance.GetNowTime();
		// A product that is already finished skips the collider, the text setup and the tick
		// subscription.
		if(leftTime <= 0) {
			CompleteProduct();
			return;
		}
		GetComponent<Collider>().enabled = false;
		textMesh = GetComponentInChildren<TextMesh>();
		// The text draws three sorting orders above the item sprite on the same layer, so it stays
		// on top.
		textMesh.GetComponent<Renderer>().sortingLayerName = itemSprite.sortingLayerName;
		textMesh.GetComponent<Renderer>().sortingOrder = itemSprite.sortingOrder + 3;
		textMesh.text = TimeConverter.timeToString(leftTime);
		Timer.OnTick += Tick;
	}

	public void TakeHand(int inSid) {
		parentUnit.GetComponent<IHandCaller>().TakeHand(inSid);
	}

	public void CompleteProduct() {
		Timer.OnTick -= Tick;
		leftTime = 0;
		progressBar.SwitchBar(false);
        background.SetActive(false);
		partycles.gameObject.SetActive(true);
		StartCoroutine(PunchPosition());
	}

	/// <summary>
	/// Counts down one unit per tick. The tick after leftTime reaches 0 calls CompleteProduct,
	/// which unsubscribes.
	/// </summary>
	private void Tick() {
		if(leftTime > 0) {
			leftTime--;
			SetProgress(1f - leftTime/allTime);
			textMesh.text = TimeConverter.timeToString(leftTime);
		}
		else {
			CompleteProduct();
		}
	}

	/// <summary>
	/// Handlers are removed before Destroy, so nothing runs on this object while the destruction is
	/// pending.
	/// </summary>
	public override void MouseDown () 
	{
		Timer.OnTick -= Tick;
		RaycastThrow.OnMouseDownEmpty -= this.MouseDown;
		RaycastThrow.OnMouseDownUnit -= this.MouseDown;
		RaycastThrow.OnMouseDownHand -= this.MouseDown;
		Destroy(gameObject);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Timer.OnTick -= Tick;
		RaycastThrow.OnMouseDownEmpty -= this.MouseDown;
		RaycastThrow.OnMouseDownUnit -= this.MouseDown;
		RaycastThrow.OnMouseDownHand -= this.MouseDown;
	}

	private void SetProgress(float progress) {
		float newProgress = Mathf.Clamp01(progress);
		progressBar.SetProgress(newProgress);
	}

	public override void ShowHideMaterial(bool show) {
		background.GetComponent<SpriteRenderer>().enabled = show;
		GetComponent<SpriteRenderer>().enabled = show;
	}

	/// <summary>
	/// Sets the bar and the text from an outside value without touching the leftTime field, so the
	/// next Tick still counts from the stored value.
	/// </summary>
	public void RefreshTime(float leftTime) {
		float newProgress = 1f - leftTime/allTime;
		progressBar.SetProgress(newProgress);
		textMesh.text = TimeConverter.timeToString((int)leftTime);
	}

	/// <summary>
	/// Sid 4 and parents whose child Unit has type "tree" get the worker multiplier here and again
	/// inside SelfResize.
	/// </summary>
	protected override void Resize(float scale) {
		if (sid == 4) {
			SelfResize(scale * WORKER_PRODUCT_SCALE_MULTIPLIER);
		} else {
			if (transform.parent.GetComponentInChildren<Unit>().type == "tree") {
				SelfResize(scale * WORKER_PRODUCT_SCALE_MULTIPLIER);
			} else {
				SelfResize(scale);
			}
		}
	}

	private void SelfResize(float scale) {
		// The target keeps the sign of the current x scale, so a mirrored sprite stays mirrored.
		// Particle size follows the same factor.
		scale = scale * SCALE_MULTIPLIER * WORKER_PRODUCT_SCALE_MULTIPLIER * 0.85f;
		Vector3 localScale = new Vector3(ITEM_INITIAL_SCALE * Mathf.Sign(transform.localScale.x), ITEM_INITIAL_SCALE, ITEM_INITIAL_SCALE);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", localScale * scale, "time", 0.5f));

		if(partycles != null) {
			partycles.startSize = START_PARTICLE_SCALE * scale;
		}
	}



	/// <summary>
	/// GetComponentInChildren also checks this object first. turnOn records the last state set.
	/// </summary>
	public void turnOnOff(bool turn) {
		GetComponentInChildren<SpriteRenderer>().enabled = turn;
		GetComponentInChildren<SphereCollider>().enabled = turn;
		if(partycles != null) {
			partycles.gameObject.SetActive(turn);
		}

		turnOn = turn;
	}

	private void UpdateText() {
		if(!text.activeInHierarchy) {
			text.SetActive(true);
		}
		GetComponentInChildren<FontOutline>().UpdateFont(); 
	}

	public void OnHarvest(int inSid) {
	}

	public void OnFeed(int inSid) {
	}

	public void OnPlant(int inSid) {
	}
}
