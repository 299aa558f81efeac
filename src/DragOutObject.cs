/*
 * Makes an object follow NGUI drags. Each drag delta is scaled by the root's pixel size adjustment
 * and added to an offset that starts at zero, and that offset is written to the local position on
 * every physics step.
 */
using UnityEngine;

public class DragOutObject : MonoBehaviour {
	Vector3 needTransform;
	
	Transform thisTransform;
	
	UIRoot mRoot;

	void Start()
	{
		thisTransform = transform;
		mRoot = NGUITools.FindInParents<UIRoot>(thisTransform.parent);
	}
	
	void FixedUpdate()
	{
		thisTransform.localPosition = needTransform;
	}
	
	void OnDrag (Vector2 delta)
	{
		OnDragDropMove(delta * mRoot.pixelSizeAdjustment);
	}
	
	public void OnDragDropMove(Vector3 delta)
	{
		needTransform += delta;
	}
}
