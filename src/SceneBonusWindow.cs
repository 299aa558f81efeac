/*
 * Plays a reveal sequence for a list of bonus item ids and closes itself once the sequence ends.
 * OpenWindow reads the list from the "bonus" entry of its parameters, and Init spawns the particle
 * prefab and runs StartTweens. For each item, StartTweens resets the visuals, shows the item's
 * sprite and title with scale tweens and particles, and flies the container to a top-panel
 * position, taking about 4.1 seconds. After the last item the particles are destroyed and the
 * window closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneBonusWindow : Window {
	
	
	public UI2DSprite mainItem;
	public UILabel itemLabel;
	private int itemsCount;

	public GameObject container;
	public GameObject blessShine;
	
	public ParticleSystem stars;
	public ParticleSystem sparks;
	public ParticleSystem trails;
	public GameObject _sceneBonusParticle;
	/// <summary>
	/// Instance of the particle prefab created by Init and destroyed when the sequence ends.
	/// </summary>
	private GameObject sceneParticles;

	private Vector3 startItemPosition;
	private Vector3 startLabelPosition;
	private Vector3 startShinePosition;

	private StoneBonusItems _iteml;
	
	void Awake()
	{
		// World positions are saved because each item's tweens move the label and container, and
		// every new item starts from these spots.
		startLabelPosition = itemLabel.transform.position;
		startItemPosition = mainItem.transform.position;
		startShinePosition = blessShine.transform.position;
	}

	public void Init(List<int> bonuses)
	{

		sceneParticles = NGUITools.AddChild(gameObject, _sceneBonusParticle);
		sceneParticles.transform.localPosition = Vector3.zero;
		sceneParticles.transform.localScale = Vector3.one;

		// The prefab's first three children are taken in order as stars, sparks and trails.
		stars = sceneParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
		sparks = sceneParticles.transform.GetChild(1).GetComponent<ParticleSystem>();
		trails = sceneParticles.transform.GetChild(2).GetComponent<ParticleSystem>();

		StartCoroutine(StartTweens(bonuses));
	}

	public IEnumerator StartTweens(List<int> bonuses)
	{
		
		// The waits per item add up to 0.45 + 0.2 + 0.45 + 2 + 1 = 4.1 seconds, plus whatever time
		// the tweens have left to run.
		foreach (var sid in bonuses)
		{
			SetObjectToStartPosition();
		
			SoundManager.Instance.PlaySingle("ItemWow");

			yield return new WaitForSeconds(0.45f);
			
			mainItem.sprite2D = ChooseSprite(sid);
			itemLabel.text = Lang.localeDictionary["storage:" + sid + ":title"];
			
			// The shine grows from the zero scale set by SetObjectToStartPosition.
			iTween.ScaleTo(blessShine, iTween.Hash("scale", Vector3.one, "time", 0.7));
			
			
			stars.Play();
			trails.Play();
			sparks.Play();

			yield return new WaitForSeconds(0.2f);

			iTween.ScaleTo(itemLabel.gameObject, iTween.Hash("scale", Vector3.one, "easetype",
				iTween.EaseType.easeOutElastic, "time", 1));
			iTween.ScaleTo(mainItem.gameObject, iTween.Hash("scale", Vector3.one, "easetype",
				iTween.EaseType.easeOutElastic, "time", 1));

			yield return new WaitForSeconds(0.45f);

			iTween.RotateBy(blessShine, iTween.Hash(
				"z", 1f,
				"time", 8f,
				"easetype", "linear",
				"looptype", iTween.LoopType.loop));

			yield return new WaitForSeconds(2f);

			// The label leaves upward while the container shrinks to zero over 2 seconds, spins,
			// and moves toward the top panel.
			iTween.MoveTo(itemLabel.gameObject, iTween.Hash(
				"y", 600f,
				"movetopath", false,
				"time", 0.7f,
				"easetype", iTween.EaseType.easeInQuart));

			iTween.ScaleTo(container, iTween.Hash
				("scale", Vector3.zero,
					"time", 2));

			iTween.RotateBy(container, iTween.Hash(
				"z", 1f,
				"time", 2f,
				"easetype", "linear",
				"looptype", iTween.LoopType.loop));

			iTween.MoveTo(container, TopPanelBridge.UIPanel.GetPosition(-1), 1f);

			yield return new WaitForSeconds(1f);		
		}
		
		Destroy(sceneParticles);
		CloseWindow();
	}

	public override void OpenWindow(int id, Hashtable contentParams = null)
	{
		base.OpenWindow(id);
		// contentParams must be given and must hold a List<int> under "bonus"; otherwise this line
		// throws or Init gets null.
		var bonuses = contentParams["bonus"] as List<int>;
		Init(bonuses);
	}

	private void SetObjectToStartPosition()
	{
		// Old iTween components are removed first, because the looping rotations would otherwise
		// keep running on the next item.
		DeleteItweensOnObject(mainItem.gameObject);
		DeleteItweensOnObject(blessShine);
		DeleteItweensOnObject(itemLabel.gameObject);
		DeleteItweensOnObject(container);

		// The previous item shrank the container to zero, so it is scaled back to one here.
		container.transform.localScale = Vector3.one;
		
		mainItem.transform.rotation = Quaternion.identity;
		// Item, label and shine start at zero scale so the elastic scale-ins can grow them.
		mainItem.transform.localScale = Vector3.zero;
		mainItem.transform.position = startItemPosition;
		
		itemLabel.transform.localScale = Vector3.zero;
		itemLabel.transform.position = startLabelPosition;
		
		blessShine.transform.localScale = Vector3.zero;
		blessShine.transform.position = startShinePosition;
	}

	public override void CloseWindow(bool CascadeClose = false)
	{
		base.CloseWindow(CascadeClose);
	}

	private void DeleteItweensOnObject(GameObject gameObject)
	{
		var components = gameObject.GetComponents<Component>();
		
		foreach (var component in components)
		{
			if(component is iTween)
				Destroy(component);
		}
	}

	public Sprite ChooseSprite(int sid)
	{
		Sprite sprite = null;
		
		// The sid is cast to StoneBonusItems; any id without a case returns a null sprite.
		_iteml = (StoneBonusItems)sid;
		
		switch (_iteml)
		{
			case StoneBonusItems.Astrolabe:
				// Sprites come from Resources paths, and the file names do not share one casing.
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/astrolabe");
				break;
			case StoneBonusItems.Backpack:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/Backpack");
				break;
			case StoneBonusItems.Compass:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/Compass");
				break;
			case StoneBonusItems.Diary:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/Diary");
				break;
			case StoneBonusItems.Gearwheels:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/gearwheels");
				break;
			case StoneBonusItems.Screwdriver:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/screwdriver");
				break;
			case StoneBonusItems.Torch:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/Torch");
				break;
			case StoneBonusItems.Map:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/Map");
				break;
			case StoneBonusItems.TubeLense:
				sprite = Resources.Load<Sprite>("BigSprites/StoryItems/tube_lense");
				break;
			default:
				sprite = null;
				break;
		}

		return sprite;
	}
}
