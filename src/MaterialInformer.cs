/*
 * Label showing a count that animates toward each new value; by default the count is the stock
 * amount for sid. OnEnable sets the label immediately and subscribes to stock updates. Each update
 * calls Redraw, which tweens the count with iTween over timeAnimation seconds, or sets it directly
 * when timeAnimation is not positive. Subclasses override GetCount for the source of the value and
 * tweenOnUpdate for the label format.
 */
using UnityEngine;

public class MaterialInformer : MonoBehaviour
{
	public int sid;

	public UILabel label;

	protected int count;

	public float timeAnimation = 1f;

	protected virtual void OnEnable()
	{
		tweenOnUpdate(GetCount());
		Stock.OnStockUpdate += OnMaterialChange;
	}

	protected virtual void OnDisable()
	{
		iTween.Stop(base.gameObject);
		Stock.OnStockUpdate -= OnMaterialChange;
	}

	private void OnMaterialChange()
	{
		Redraw();
	}

	protected virtual int GetCount()
	{
		return Stock.instance.GetMaterialCount(sid);
	}

	protected void Redraw()
	{
		// sid must be positive, also in subclasses that read other sources; otherwise nothing is
		// drawn and an error is logged.
		if (sid > 0)
		{
			int count = GetCount();
			if (this.count != count)
			{
				if (timeAnimation > 0f)
				{
					iTween.Stop(base.gameObject);
					// Stopping first keeps only one tween running. iTween then calls tweenOnUpdate
					// by name with each intermediate integer, for example 3, 5, 8, 10 going from 3
					// to 10.
					iTween.ValueTo(base.gameObject, iTween.Hash("from", this.count, "to", count, "time", timeAnimation, "onupdatetarget", base.gameObject, "onupdate", "tweenOnUpdate", "easetype", iTween.EaseType.easeOutQuad));
				}
				else
				{
					tweenOnUpdate(GetCount());
				}
			}
		}
		else
		{
			Debug.LogError("sid not set in MaterialInformer");
		}
	}

	protected virtual void tweenOnUpdate(int newValue)
	{
		count = newValue;
		label.text = count.ToString();
	}
}
