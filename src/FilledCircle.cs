/*
 * Shows a radial fill over a sprite object. StartFilled attaches the shared circle to the object
 * and resets the fill, and FixedUpdate grows it. FinishFilled runs at the end, or when
 * RaycastThrow raises OnEnterBlock, and detaches the circle and parks it far away.
 */
using UnityEngine;
using UnityEngine.UI;

public class FilledCircle : MonoBehaviour 
{	
	public readonly Vector3 OffsetAngle = new Vector3(70, 0, 0);
	
	private static FilledCircle _instance;
	
	public Image circleSprite;
	
	float filledCoef = 0;
	
	bool isFilled = false;
	
	public static FilledCircle instance
    {
        get
        {
			// The instance is looked up in the scene once and then cached.
			if(_instance == null)
			{	  
				_instance = FindObjectOfType<FilledCircle>();				
			}
			
			return _instance;
        }
    }
	
	void OnEnable()
	{
		RaycastThrow.OnEnterBlock += FinishFilled;
	}
	
	void OnDisable()
	{
		RaycastThrow.OnEnterBlock -= FinishFilled;
	}
	
	public void StartFilled(GameObject go)
	{
		Sprite sprite = go.GetComponent<SpriteRenderer>().sprite;
		Bounds b = sprite.bounds;
		
		float height = 0f;
		
		height = b.center.y;

		
		this.transform.parent = go.transform;
		
		this.transform.localPosition = new Vector3(0, height, 0);
		this.transform.eulerAngles = OffsetAngle;
		
		filledCoef = 0;
	
		isFilled = true;
		
		circleSprite.fillAmount = filledCoef;
	}
	
	public void FinishFilled()
	{
		this.transform.parent = null;
		
		this.transform.position = Vector3.one * 1000f;
		
		isFilled = false;
	}
	
	void FixedUpdate()
	{
		if(isFilled)
		{
			circleSprite.fillAmount = filledCoef;
			
			// The fill grows by 2.25 per second, or 0.045 per step with a 0.02 s step, so it stops
			// after about 24 steps (about 0.5 s). The value on screen lags one step because
			// fillAmount is written before the increment.
			if (filledCoef + Time.fixedDeltaTime * 2.25f > 1.08f)
			{
				filledCoef = 1f;
				
				FinishFilled();
			}
			else
				filledCoef += Time.fixedDeltaTime * 2.25f;
		}
	}
}
