/*
 * Modal message window with a title, a message, an optional sprite with an outline copy, and one
 * or two buttons built from ButtonHoldWindow entries. Every way of closing reports a SimpleArgs
 * button id to two listener lists in turn: first the CloseSimpleEvent event, then the holdDel
 * chain managed by AddCallback, RemoveCallback and the + and - operators. Generated buttons report
 * their own handlerArg, HoldClick reports HOLD, OKClick reports OK, and CloseWindow reports
 * CANCEL.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HoldWindow : Window
{
	public UILabel titleWindow;
	public UILabel descriptionText;
	public UISprite spriteDefault;
	public UI2DSprite sprite;
	public UI2DSprite outline;
	private static int MAX_WIDTH = 240;
	private static int MAX_HEIGHT = 240;
	private static float SCALE = 1.05f;
	public GameObject buttonGO;
	private ButtonHoldWindow[] buttons;
	/// <summary>
	/// Made fresh in OpenWindow before Initialization, because GenerateConcreteButton adds each new
	/// button to it and CloseWindow destroys them from it.
	/// </summary>
	private List<GameObject> buttonsGO;
	
	public delegate void closeDelegate (System.Object sender, SimpleArgs e);
	
	public event EventHandler<SimpleArgs> CloseSimpleEvent;
	
	/// <summary>
	/// Second listener list beside CloseSimpleEvent; it is called after the event and cleared in
	/// OnDestroy.
	/// </summary>
	private closeDelegate holdDel;
	public void AddCallback (closeDelegate m)
	{
		holdDel += m;
	}
	public void RemoveCallback (closeDelegate m)
	{
		// Removes m only when checkDelegate finds it in the invocation list.
		if (checkDelegate (m))
			holdDel -= m;
	}
	/// <summary>
	/// Uses delegate equality, so a match needs both the same method and the same target.
	/// </summary>
	public bool checkDelegate (System.Delegate m)
	{
		if (holdDel != null) {
			System.Delegate[] methodList = holdDel.GetInvocationList ();
			foreach (System.Delegate dmethod in methodList) {
				if (dmethod == m) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Lets callers write window + handler to register and window - handler to unregister; both
	/// change x and return that same instance.
	/// </summary>
	public static HoldWindow operator + (HoldWindow x, closeDelegate m)
	{
		x.AddCallback (m);
		return x;
	}
	public static HoldWindow operator - (HoldWindow x, closeDelegate m)
	{
		x.RemoveCallback (m);
		return x;
	}
	/// <summary>
	/// Frees the aspect lock, snaps the sprite to its native size, then locks the aspect to the
	/// longer side and sets that side to 240, with the other size following the aspect. For
	/// example, a 120x300 sprite becomes 96x240 and a 300x120 sprite becomes 240x96; equal sides
	/// take the width branch.
	/// </summary>
	public static void MakePixelPerfect (UI2DSprite sprite)
	{
		sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		sprite.MakePixelPerfect ();
		if (sprite.height > sprite.width) {
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			sprite.SetDimensions (10, MAX_WIDTH);
		} else {
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			sprite.SetDimensions (MAX_HEIGHT, 10);
		}
	}
	public void Initialization (string Title, string Message, ButtonHoldWindow[] _buttons, string spriteID = "")
	{
		titleWindow.text = Title;
		descriptionText.text = Message;
		// A non-empty spriteID must parse as an int and fills both the sprite and the outline,
		// with the outline scaled 1.05 times; an empty id shows spriteDefault and hides both.
		if (spriteID != string.Empty) {
			SpriteDefaultTurnOn (false);
			sprite.sprite2D = SpriteManager.instance.GetSprite (int.Parse (spriteID));
			MakePixelPerfect (sprite);
			
			NGUITools.SetActive (outline.gameObject, true);
			outline.sprite2D = SpriteManager.instance.GetSprite (int.Parse (spriteID));
			MakePixelPerfect (outline);
			outline.transform.localScale = new Vector3 (SCALE, SCALE, 1);
			
		} else {
			SpriteDefaultTurnOn (true);
		}
		buttons = _buttons;
		GenerateButtons (_buttons);
	}
	
	private void SpriteDefaultTurnOn (bool turn)
	{
		NGUITools.SetActive (sprite.gameObject, !turn);
		NGUITools.SetActive (outline.gameObject, !turn);
		NGUITools.SetActive (spriteDefault.gameObject, turn);
	}
	
	/// <summary>
	/// A single button goes at pos3; otherwise the first two go at pos1 and pos2, and further
	/// entries get no button.
	/// </summary>
	private void GenerateButtons (ButtonHoldWindow[] buttons)
	{
		Vector3 pos1 = new Vector3 (90f, -154.0f, 0);
		Vector3 pos2 = new Vector3 (-115f, -154.8688f, 0);
		Vector3 pos3 = new Vector3 (13.1f, -154.87f, 0);
		if (buttons.Length == 1)
			GenerateConcreteButton (pos3, buttons [0]);
		else {
			GenerateConcreteButton (pos1, buttons [0]);
			GenerateConcreteButton (pos2, buttons [1]);
		}
		
	}
	
	private void GenerateConcreteButton (Vector3 pos, ButtonHoldWindow btn)
	{
		GameObject newGO = NGUITools.AddChild (gameObject, buttonGO);
		newGO.transform.localPosition = pos;
		buttonsGO.Add (newGO);
		UIButton UIB = newGO.GetComponent<UIButton> ();
		if (UIB == null) {
			Debug.LogError ("BUTTON_NULL");
		}
		
		// The closure captures btn, so each click reports that entry's handlerArg.
		EventDelegate.Add(UIB.onClick , delegate{Click(btn.handlerArg);});
		
		UIB.gameObject.SetActive (true);
		UILabel UIL = UIB.GetComponentInChildren<UILabel> ();
		if (UIL != null) {
			UIL.text = btn.Title;
		}
	}
	
	/// <summary>
	/// Calls base.CloseWindow rather than this class's override, so no extra CANCEL is raised and
	/// buttonsGO isn't destroyed here; event listeners are told first, then holdDel.
	/// </summary>
	private void Click (SimpleArgs.button arg)
	{
		base.CloseWindow (false);
		// Copying to a local before the null check means the call uses the same list that was
		// checked.
		EventHandler<SimpleArgs> simpleEvent = CloseSimpleEvent;
		if (simpleEvent != null) {
			simpleEvent (gameObject, new SimpleArgs { buttonID = arg });
		}
		
		closeDelegate del = holdDel;
		if (del != null) {
			del (gameObject, new SimpleArgs { buttonID = arg });
		}
	}
	
	/// <summary>
	/// contentParams must hold "title", "message" and "buttons"; "spriteID" is optional, and
	/// without it the default sprite is shown. Scale is reset to one so the 0.5 second ScaleFrom
	/// ends at full size.
	/// </summary>
	public override void OpenWindow (int id, System.Collections.Hashtable contentParams = null)
	{
		base.OpenWindow (id, null);
		
		buttonsGO = new List<GameObject> ();
		if (contentParams.ContainsKey ("spriteID")) {
			Initialization (contentParams ["title"] as string, contentParams ["message"] as string, contentParams ["buttons"] as ButtonHoldWindow[], contentParams ["spriteID"] as string);
		} else {
			Initialization (contentParams ["title"] as string, contentParams ["message"] as string, contentParams ["buttons"] as ButtonHoldWindow[], string.Empty);
		}
		
		gameObject.transform.localScale = Vector3.one;
		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.5f));
	}
	
	/// <summary>
	/// Destroys the generated buttons, then reports CANCEL to both listener lists.
	/// </summary>
	public override void CloseWindow (bool CascadeClose = false)
	{
		base.CloseWindow (CascadeClose);
		
		for (int i = 0; i < buttonsGO.Count; i++)
		{
			Destroy (buttonsGO[i]);
		}
		
		EventHandler<SimpleArgs> simpleEvent = CloseSimpleEvent;
		if (simpleEvent != null) {
			simpleEvent (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.CANCEL });
		}
		
		closeDelegate del = holdDel;
		if (del != null) {
			del (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.CANCEL });
		}
	}
	
	/// <summary>
	/// Same path as the generated buttons, but with a fixed HOLD id.
	/// </summary>
	public void HoldClick ()
	{
		base.CloseWindow (false);
		EventHandler<SimpleArgs> simpleEvent = CloseSimpleEvent;
		if (simpleEvent != null) {
			simpleEvent (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.HOLD });
		}
		
		closeDelegate del = holdDel;
		if (del != null) {
			del (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.HOLD });
		}
	}
	
	public void OKClick () {
		base.CloseWindow (false);
		EventHandler<SimpleArgs> simpleEvent = CloseSimpleEvent;
		if (simpleEvent != null) {
			simpleEvent (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.OK });
		}
		
		closeDelegate del = holdDel;
		if (del != null) {
			del (gameObject, new SimpleArgs { buttonID = SimpleArgs.button.OK });
		}
	}
	
	
	/// <summary>
	/// True only when searchDel is non-null and equals one of CloseSimpleEvent's current
	/// subscribers.
	/// </summary>
	public bool IsEventHandlerRegistered (Delegate searchDel)
	{
		if (CloseSimpleEvent != null) {
			if (searchDel != null) {
				Delegate[] subscribers = CloseSimpleEvent.GetInvocationList ();
				foreach (Delegate d in subscribers) {
					if (d == searchDel) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Calls EnableDisableCamera with true as the first argument while pressed and false on
	/// release; the other two arguments are always false.
	/// </summary>
	void OnPress (bool isDown)
	{
		if (isDown) {
			App.instance.EnableDisableCamera (true,false,false);
		}
		else {
			App.instance.EnableDisableCamera (false,false,false);
		}
	}
	
	public void ClearDelegate ()
	{
		holdDel = null;
	}
	
	/// <summary>
	/// Drops the holdDel callbacks when the object is destroyed.
	/// </summary>
	void OnDestroy ()
	{
		ClearDelegate ();
	}
}
/// <summary>
/// Event data naming the button that closed a HoldWindow.
/// </summary>
public class SimpleArgs : EventArgs
{
	public enum button {OK,CANCEL,HOLD, SHOP};
	public SimpleArgs ()
	{
	}
	
	public button buttonID {
		get;
		set;
	}
}
