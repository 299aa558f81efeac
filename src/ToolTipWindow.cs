/*
 * Tooltip that stays for lifeTime seconds and closes at once on a click release, then fades out
 * and grows before destroying itself; SetText wraps long text at spaces.
 */
using UnityEngine;
using System.Collections;

public class ToolTipWindow : LitheWindow {
	public float lifeTime;
	public int maxCharInLine;
	
	protected TweenAlpha tweenAlpha;
	protected TweenScale tweenScale;
	
	protected virtual void OnDisable()
	{
		DestroyTip();
	}
	
	private IEnumerator Start()
	{
		tweenAlpha = GetComponent<TweenAlpha>();
		tweenScale = GetComponent<TweenScale>();
		
		bool click = false;
		
		while(lifeTime > 0)
		{
			// A release destroys the tip only after a press seen while it was alive, so the click
			// that opened it does not close it.
			if(Input.GetMouseButtonDown(0))
			{
				click = true;
			}
			else if(Input.GetMouseButtonUp(0) && click)
			{
				Destroy(gameObject);
			}
			
			lifeTime -= Time.deltaTime;
			
			yield return null;
		}
		
		StartTweens();
	}
	
	public override void SetText(string text)
	{
		int lastSpaceIndex = 0;
		int charCount = 0;
		
		for (int i = 0; i < text.Length; i++) 
		{
			if(text[i] == ' ')
			{
				lastSpaceIndex = i;
			}
			
			// Example with maxCharInLine 10: in "hello big world" the tenth counted character
			// finds the last space at index 9, which becomes a newline. A maxCharInLine of 0
			// throws DivideByZeroException.
			if(charCount % maxCharInLine == 0 && lastSpaceIndex > 0)
			{
				text = text.Remove(lastSpaceIndex,1);
				text = text.Insert(lastSpaceIndex,"\n");
				i = lastSpaceIndex;
				lastSpaceIndex = 0;
			}
			
			charCount++;
		}
		
		base.SetText(text);
	}
	
	public override void DestroyTip()
	{
		base.DestroyTip();
		
		Destroy(gameObject);
	}
	
	public virtual void StartTweens()
	{
		if(tweenAlpha != null && tweenScale != null)
		{
			tweenAlpha.from = tweenAlpha.to;
			tweenAlpha.to = 0f;
			tweenAlpha.ResetToBeginning();
			
			tweenAlpha.onFinished.Add(new EventDelegate(this,"DestroyTip"));
			
			tweenScale.from = new Vector3(1f,1f);
			tweenScale.to = new Vector3(1.3f,1.3f);
			tweenScale.ResetToBeginning();
			
			tweenAlpha.PlayForward();
			tweenScale.PlayForward();
		}
		else
		{
			DestroyTip();
		}
		
	}
}
