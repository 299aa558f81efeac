/*
 * Pages a UIScrollView one grid child at a time, tracking the current child as a node in a linked
 * list of the grid's transforms. InitializeScroll wires the press and centring events, an Update
 * method builds the list, and SetToDefault picks the starting page. After that, a press shorter
 * than half a second with enough horizontal movement steps Index and the current node and raises
 * OnScrollAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SharpScroll : MonoBehaviour {

	public UIGrid grid;

	public Action<ScrollDirection> OnScrollAction;

	public int Index { get; protected set; }
	public int MaxIndex {
		get {
			// An empty list gives -1, and a null list gives 0.
			return items == null ? 0 : items.Count - 1;
		}
	}
	public bool IsInitialized {
		get {
			return is_initialized;
		}
		private set {
			is_initialized = value;
		}
	}

	protected UIScrollView scroll;

	protected float time;
	protected Vector3 tempPos;

	protected bool is_initialized;

	protected LinkedList<Transform> items;

	protected LinkedListNode<Transform> curr_item;

	private int count;

	public StockWindow StockWindow {
		get {
			return (StockWindow)WindowManager.instance.GetWindow (WindowUtility.stockWindow);
		}
	}

	public LinkedListNode<Transform> ActiveNode {
		get {
			return curr_item;
		}
	}

	public enum ScrollDirection {
		Previous,
		Next,
	}

	/// <summary>
	/// Must run before pressing works, and throws if this object has no UIScrollView. The onCenter
	/// handler keeps curr_item in step with whichever child centring settles on.
	/// </summary>
	public virtual void InitializeScroll () {
		Index = 0;
		scroll = GetComponent<UIScrollView> ();
		if (scroll == null) {
			throw new Exception ("SharpScroll: couldn't find \"UIScrollView\" component!");
		}
		scroll.dragEffect = UIScrollView.DragEffect.None;
		scroll.centerOnChild.onCenter += delegate(GameObject centeredObject) {
			if (items.Count > 0 && scroll.centerOnChild.centeredObject ) {
				curr_item = items.Find (scroll.centerOnChild.centeredObject.transform);
			}
		};
		scroll.onPress += onPressHandler;

		IsInitialized = true;
	}

	/// <summary>
	/// A page of -1, or one past the end, leaves the first node. Page 2 of five items walks to the
	/// third node. Needs items to be built, and centres on the chosen node when centring exists.
	/// </summary>
	public void SetToDefault (int page = -1) {
		if (page == -1) {
			curr_item = items.First;
		} else {
			curr_item = items.First;
			var temp = items.First;
			var temp_count = 0;
			while (temp != null) {
				if (temp_count == page) {
					curr_item = temp;
					break;
				}
				temp = temp.Next;
				temp_count++;
			}
		}
		if (scroll.centerOnChild != null && curr_item != null) {
			scroll.centerOnChild.CenterOn (curr_item.Value);
		}
		StockWindow.IsSwitchedTab = false;
	}

	/// <summary>
	/// Each rebuild makes new nodes, so curr_item still belongs to the old list until SetToDefault
	/// or centring reassigns it. UpdatePages also activates every child, UpdatePagesForRecipe
	/// leaves activity alone, and UpdateActivePages skips inactive children.
	/// </summary>
	public virtual void UpdatePages () {
		items = new LinkedList<Transform> ();
		foreach (Transform t in grid.transform) {
			items.AddLast (t);
			t.gameObject.SetActive (true);
		}
	}

	public virtual void UpdatePagesForRecipe () {
		items = new LinkedList<Transform> ();
		foreach (Transform t in grid.transform) {
			items.AddLast (t);
		}
	}

	public virtual void UpdateActivePages() {
		items = new LinkedList<Transform>();
		foreach (Transform t in grid.transform) {
			if (!t.gameObject.activeSelf)
				continue;
			items.AddLast (t);
		}
	}

	#region Util methods. click, drag events ahdnlers and cors

	/// <summary>
	/// Horizontal moves under 40 pixels are ignored. Pressing at x 300 and releasing at 250 gives
	/// -50, which selects Next.
	/// </summary>
	protected virtual void ScrollInput () {
		float diffx =  Input.mousePosition.x - tempPos.x;
		if (Mathf.Abs(diffx) < 40) return;
		var direction = (ScrollDirection)(diffx < 0 ? 1 : 0);
		TryScrollPage (direction);
	}

	public void ScrollManual (ScrollDirection direction) {
		TryScrollPage (direction);
	}

	/// <summary>
	/// At either end of the list the call does nothing and raises no event.
	/// </summary>
	protected virtual void TryScrollPage (ScrollDirection direction) {
		if (direction.Equals(ScrollDirection.Next) && curr_item.Next != null) {
			curr_item = curr_item.Next;
			Index ++;
			if (OnScrollAction != null) {
				OnScrollAction (direction);
			}
		} else if (direction.Equals (ScrollDirection.Previous) && curr_item.Previous != null) {
			curr_item = curr_item.Previous;
			Index --;
			if (OnScrollAction != null) {
				OnScrollAction (direction);
			}
		}
	}

	/// <summary>
	/// The timer coroutine is started by name so that StopCoroutine by name can stop it. A release
	/// under 0.5 seconds counts as a swipe and centres on the new node; a longer hold calls
	/// Recenter instead.
	/// </summary>
	protected virtual void onPressHandler (bool pressed) {
		if (pressed) {
			time = 0;
			tempPos = Input.mousePosition;
			StartCoroutine ("sampletime");
		} else {
			StopCoroutine("sampletime");
			if (time == 0) {
				return;
			}

			if (time < .5f) {
				ScrollInput ();
				scroll.centerOnChild.CenterOn (curr_item.Value);
			} else {
				scroll.centerOnChild.Recenter ();
			}
		}
	}

	IEnumerator sampletime()
	{
		while (true) {
			time += Time.deltaTime;
			yield return null;
		}
	}

	#endregion
}
