/*
 * Creates tip objects from a prefab under a parent and configures them from a loose list of
 * key/value arguments. PutTipUI adds the prefab through NGUITools; PutTip instantiates it and
 * reparents it only when a parent is given. Both store the parent and then call the virtual
 * Initialize, which subclasses extend. DestroyTip lets listeners react when the tip is dismissed.
 */
using UnityEngine;
using System.Collections;
using System;

public class Tip : MonoBehaviour {

	public float Width { get; set; }
	public float Height { get; set; }

	public GameObject tipParent { get; set; }

	public Vector2 parentSize { get; set;}

	protected Hashtable hash;

    public event EventHandler DestroyEvent;

	public static Tip PutTipUI(GameObject parent, GameObject tipPrefab, params object[] 
	    args)
	{
		GameObject tipObj = NGUITools.AddChild(parent, tipPrefab);
		// The prefab must carry a Tip component (or subclass); otherwise GetComponent returns null
		// and the next line throws.
		Tip tip = tipObj.GetComponent<Tip>();
	    tip.tipParent = parent;
		tip.Initialize(args);
		
		return tip;
	}
	
	public static Tip PutTip(GameObject parent, GameObject tipPrefab, params object[]
	    args)
	{
		GameObject tipObj = GameObject
		    .Instantiate(tipPrefab);

		Tip tip = tipObj.GetComponent<Tip>();
		if(parent != null)
			tip.transform.parent = parent.transform;
		tip.tipParent = parent;		
		tip.Initialize(args);
		
		return tip;
	}
	
	public virtual void Initialize(params object[] args)
	{
		hash = Helper.Hash(args);
		// Initialize leaves hash non-null whatever Helper.Hash returns, so subclasses can query it
		// right after base.Initialize.
		if (hash == null) hash = new Hashtable();
		if (hash.ContainsKey("parSize"))
			parentSize = (Vector2)hash["parSize"];
		else
			parentSize = Vector2.zero;
			
		// This is an unboxing cast, so the "locPos" value must be stored as a Vector3, or an
		// InvalidCastException is thrown.
		if (hash.ContainsKey("locPos"))
			transform.localPosition = (Vector3)hash["locPos"];
	}

	public virtual void DestroyTip()
	{
	    // Copying the handler to a local means a listener that unsubscribes between the null check
	    // and the call can't null it out. The base version only raises the event and does not
	    // destroy the object.
	    var handler = DestroyEvent;
        if (handler != null) handler(this, EventArgs.Empty);
	}
}
