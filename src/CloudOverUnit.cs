/*
 * Places a single FeedSample cloud above this object's sprite, showing the sprite for the stored
 * sid, drawn on the object's sorting layer just above it.
 */
using UnityEngine;

public class CloudOverUnit : MonoBehaviour 
{

	///////////////////////////////////////////////////////////////////////////
	
	[SerializeField] int sid;

	/// <summary>
	/// Setting Sid adds a cloud only if none exists yet; once a cloud is present, a new sid is
	/// stored here but not shown.
	/// </summary>
	public int Sid
	{
		get {
			return sid;
		}
		set {
			sid = value;
			AddCloud(sid);
		}
	}

	private FeedSample cloud;

	///////////////////////////////////////////////////////////////////////////
	
	void Start () 
	{
		AddCloud(sid);
	}

	///////////////////////////////////////////////////////////////////////////

	void AddCloud(int sid)
	{
		// A sid of zero or less creates nothing.
		if (cloud == null && sid > 0) 
		{
			GameObject cl = Instantiate (PrefabsManager.instance.feedSample, Vector3.zero, Quaternion.identity);
			cloud = cl.GetComponent<FeedSample>();
			cloud.tag = "Cloud";
			cloud.background.GetComponent<SpriteRenderer> ().sprite = cloud.stage[0];

			cl.transform.parent = gameObject.transform;
			SpriteRenderer renderer = GetComponent<SpriteRenderer> ();
			float px = renderer.sprite.bounds.center.x;
			float py = renderer.sprite.bounds.center.y + 1.1f;
			cl.transform.localPosition = new Vector3 (px, py, 0);
			Vector3 scale = cl.transform.localScale;
			// The child's x sign is set to match the parent's, so the two flips cancel: with
			// parent x -1 the cloud's local x becomes -1 and its world x +1.
			scale.x = Mathf.Abs (scale.x) * Mathf.Sign(gameObject.transform.localScale.x);
			cl.transform.localScale = scale;
			cl.transform.localEulerAngles = Vector3.zero;
			cl.GetComponent<FeedSample> ().sid = sid;
			cl.GetComponent<SpriteRenderer> ().sprite = SpriteManager.instance.GetSprite (sid);
			var renderers =  cl.GetComponentsInChildren<SpriteRenderer>();
			foreach (var r in renderers)
			{
				if (Cloud.CheckCloud(r))
					continue;
				r.sortingLayerName = renderer.sortingLayerName;
				// Renderers that Cloud.CheckCloud accepts keep their settings; the rest stack
				// above the object, so object order 5 and child order 1 give 8.
				r.sortingOrder = renderer.sortingOrder + r.sortingOrder + 2;
			}
		}
	}
	
}
