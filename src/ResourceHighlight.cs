/*
 * Switches the highlighting of map resources between a general mode and a mode for quest 106 that
 * singles out target sids. The public methods forward to whichever state object is current.
 * Quest106 installs the targeted state and subscribes to quest completion, and completing quest
 * 106 restores the general state.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class ResourceHighlight : MonoBehaviour {
    public Material GeneralLight;
    public Material SingleLight;
    public Material Transparancy;

    /// <summary>
    /// Current highlight mode; set in Awake, so the forwarding methods need Awake to have run
    /// first.
    /// </summary>
    private RState rstate;

    /// <summary>
    /// Name identifies the mode, so Quest106 can tell whether the targeted mode is already active.
    /// </summary>
    abstract class RState {
        protected RState() {}

        public string Name { get; protected set; }

        public abstract void HighlightSingle( bool light, Resource resource);
        public abstract void HighlightAll( bool light, String[] sids);
    }

    class SimpleRState : RState {
        protected ResourceHighlight rhigh;
        public SimpleRState( ResourceHighlight res_high) : base() {
            this.rhigh = res_high;
            this.Name = "Simple";
        }
        /// <summary>
        /// The resource is always switched on; the flag only chooses between the single and general
        /// material.
        /// </summary>
        public override void HighlightSingle (bool light, Resource resource) {
            if( light) {
                resource.Highlight( true, rhigh.SingleLight);
            } else {
                resource.Highlight( true, rhigh.GeneralLight);
            }
        }
        /// <summary>
        /// The sids argument is ignored; every resource in every open map list gets the general
        /// material.
        /// </summary>
        public override void HighlightAll( bool light, string[] sids) {
            foreach( var mapRes in App.instance.openMapResources.Values) {
                foreach( Resource res in mapRes) {
                    res.Highlight( light, rhigh.GeneralLight);
                }
            }
        }
        protected void highlightArray( IEnumerator<Unit> list, bool light) {
            while( list.MoveNext()) {
                var res = list.Current as Resource;
                if( res != null) {
                    res.Highlight( light, rhigh.GeneralLight);
                }
            }
        }
    }

    class Q106RState : SimpleRState {
        private List<int> targets;

        /// <summary>
        /// An empty target list throws here, which Quest106 catches in order to fall back to the
        /// simple mode.
        /// </summary>
        public Q106RState( ResourceHighlight res_high, List<int> targets) : base( res_high) {
            if( targets.Count == 0) {
                throw new Exception( "Q106RState: targets can't be null!");
            }
            this.targets = targets;
            Name = "106";
        }
        /// <summary>
        /// Target resources always stay lit as in the simple mode, while other resources follow the
        /// flag using the single material.
        /// </summary>
        public override void HighlightSingle (bool light, Resource resource) {
            if( targets.Contains( resource.sid)) {
                if( light) {
                    resource.Highlight( true, rhigh.SingleLight);
                } else {
                    resource.Highlight( true, rhigh.GeneralLight);
                }
            } else {
                resource.Highlight( light, rhigh.SingleLight);
            }
        }
        /// <summary>
        /// Scans every pooled unit rather than the open-map lists, and lights only targets that are
        /// resources in an open area.
        /// </summary>
        public override void HighlightAll (bool light, string[] sids) {
            foreach( var pair in UnitPool.Instance.Units) {
                var unit = pair.Value;
                if( targets.Contains( unit.sid)) {
                    var res = unit as Resource;
                    if( res != null && App.instance.IsResourceOpen(res)) {
                        res.Highlight( light, rhigh.GeneralLight);
                    }
                }
            }
        }
    }

    public static ResourceHighlight Instance { get; private set;}

    /// <summary>
    /// Each Awake overwrites Instance, so the last instance to wake is the one reached through it.
    /// </summary>
    private void Awake() {
        Instance = this;
        rstate = new SimpleRState( this);
    }

    public void Quest106(int[] targets) {
        // The name check stops repeated calls from subscribing the completion handler again while
        // the targeted mode is active.
        if( rstate.Name != "106") {
            QuestManager.OnQuestComplete += handleQuestComp;
            try {
                rstate = new Q106RState(this, new List<int>(targets));
            } catch( Exception e) {
                rstate = new SimpleRState(this);
                Debug.LogError( e.Message);
            }
        }
    }

    public void TargetResource( Resource resource ) {
        resource.Highlight( false);
    }

    public void HighlightSingle( bool light, Resource resource) {
        rstate.HighlightSingle( light, resource);
    }

    public void HighlightSingle( Resource resource, float time) {
        // The coroutine runs on the resource, so Unity stops it, and the highlight-off step, if
        // that resource is disabled or destroyed.
        resource.StartCoroutine( highlight_time( resource, time));
    }

    public void HighlightAll( bool light, String[] sids) {
        rstate.HighlightAll( light, sids);
    }

    private IEnumerator highlight_time( Resource res , float time) {
        // Turning on goes through the current mode, while turning off calls the resource directly,
        // whatever the mode.
        rstate.HighlightSingle(true, res);
        yield return new WaitForSeconds( time);
        res.Highlight( false);
    }

    void handleQuestComp (object sender, QuestEventArgs e)
    {
        // Other quest completions are ignored; on quest 106 the handler removes itself before
        // resetting the mode.
        if( e.QuestID == 106) {
            QuestManager.OnQuestComplete -= handleQuestComp;
            rstate = new SimpleRState( this);
        }
    }
}
