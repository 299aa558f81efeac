using UnityEngine;

/// <summary>
/// Outline of a closed island zone. It is shown while the zone is closed and removed once the zone
/// opens.
/// </summary>
public class CSHighlighterController : MonoBehaviour
{
	private int zoneSid;

	public void InitHighlighter(int zoneSid)
	{
		this.zoneSid = zoneSid;
		if (WorldManager.instance.openZones != null && WorldManager.instance.openZones.Contains(zoneSid))
		{
			DestroyObject();
			return;
		}
		gameObject.SetActive(true);
	}

	public void DestroyObject()
	{
		Destroy(gameObject);
	}
}
