/*
 * Unit tooltip whose background is sized to fit its label.
 */
using UnityEngine;

public class UnitTipWindow : LitheWindow {

	protected TweenAlpha tweenAlpha;
	protected TweenScale tweenScale;
	
	// Use this for initialization
	void Start () 
	{
		tweenAlpha = GetComponent<TweenAlpha>();
		tweenScale = GetComponent<TweenScale>();
	}
	
	public virtual void StartKill()
	{
		DestroyTip();
	}
	
	public override void CalculateBounds()
	{
		if(background != null)
		{
			Vector2 size = labelText.printedSize;
			
            Vector3 scale = labelText.transform.localScale;
			size.x *= scale.x;
			// Example: a printed size of 100x20 at scale 1 with the label at (-10,-5) gives a
			// 120x35 background. Each call then moves the label by (7,10), which changes the next
			// result.
			size.x += System.Math.Abs(labelText.transform.localPosition.x + 30); 
			size.y *= scale.y;
			size.y += System.Math.Abs(labelText.transform.localPosition.y + 20);
			background.width = Mathf.RoundToInt(size.x);
			background.height = Mathf.RoundToInt(size.y);
			labelText.transform.localPosition += new Vector3(7,10,0);
		}
	}
}
