/*
 * Holds one cut scene: its ID plus a separate list of parameter objects for each action type, and
 * a combined view that merges every list into one sequence sorted by each entry's order value. The
 * combined list is built lazily on first read and then cached, or it can be assigned outright, as
 * the parser does with the result of parseActions.
 */
using System;
using TutorialScripts.NewCutScene.Destroy;
using System.Collections.Generic;
using System.Linq;
using TutorialScripts.NewCutScene.BlockInterface;
using TutorialScripts.NewCutScene.ChangeInterfaceState;
using TutorialScripts.NewCutScene.Click;
using TutorialScripts.NewCutScene.Event;
using TutorialScripts.NewCutScene.Follow;
using TutorialScripts.NewCutScene.Instantiate;
using TutorialScripts.NewCutScene.MarkUI;
using TutorialScripts.NewCutScene.Move;
using TutorialScripts.NewCutScene.Say;
using TutorialScripts.NewCutScene.UnblockInterface;
using TutorialScripts.NewCutScene.Unfollow;
using TutorialScripts.NewCutScene.Focus;
using TutorialScripts.NewCutScene.UnFade;
using TutorialScripts.NewCutScene.Fade;
using TutorialScripts.NewCutScene.Hand;
using TutorialScripts.NewCutScene.Mark;
using TutorialScripts.NewCutScene;
using TutorialScripts.NewCutScene.UIHighlight;
using TutorialScripts.NewCutScene.Tween;
using TutorialScripts.NewCutScene.WalkTo;
using TutorialScripts.NewCutScene.HighLight;

namespace GameDataModel
{
    [Serializable]
    public class CutScenesData_new
    {
        /// <summary>
        /// Cut scene number; the parser sets it from the JSON object's key, so it matches the key
        /// used in the collection.
        /// </summary>
        public int ID;
        /// <summary>
        /// Each per-type list starts empty rather than null, so the parameters getter can
        /// concatenate all of them without null checks.
        /// </summary>
        public List<MarkUIParameters> markUIParameters = new List<MarkUIParameters>();
        public List<UnfollowParameters> unfollowParameters = new List<UnfollowParameters>();
        public List<FadeParameteres> fadeParameteres = new List<FadeParameteres>();
        public List<UnFadeParameteres> unFadeParameteres = new List<UnFadeParameteres>();
        public List<HandParameters> handParameters = new List<HandParameters>();
        public List<DragParameters> dragParameters = new List<DragParameters>();
        public List<UnblockInterfaceParameters> unblockInterfaceParameters = new List<UnblockInterfaceParameters>();
        public List<SayParameters> sayParameters = new List<SayParameters>();
        public List<MoveParameters> moveParameters = new List<MoveParameters>();
        public List<InstantiateParameters> instantiateParameters = new List<InstantiateParameters>();
        public List<FollowParameters> followParameters = new List<FollowParameters>();
        public List<FocusParameters> focusParameters = new List<FocusParameters>();
        public List<DestroyParameters> destroyParameters = new List<DestroyParameters>();
        public List<ClickParameters> clickParameters = new List<ClickParameters>();
        public List<ChangeInterfaceStateParameters> changeInterfaceStateParameters = new List<ChangeInterfaceStateParameters>();
        public List<BlockInterfaceParameters> blockInterfaceParameters = new List<BlockInterfaceParameters>();
        public List<UIHighlightParameters> uiHighlightParameters = new List<UIHighlightParameters>();
        public List<TweenParameters> tweenParameters = new List<TweenParameters>();
        public List<MarkParameters> markParameters = new List<MarkParameters>();
        public List<WalkParameteres> walkParameteres = new List<WalkParameteres>();
        public List<HighlightParameters> highlightParameters = new List<HighlightParameters>();
        public List<EventParameters> eventParameters = new List<EventParameters>();

        /// <summary>
        /// Cache for the merged, sorted list; an empty list means it has not been built, or was
        /// built from lists that were all empty.
        /// </summary>
        private List<BaseParameters> _parameters = new List<BaseParameters>();

        public List<BaseParameters> parameters
        {
            get
            {
                // Emptiness is the only rebuild trigger: once the cache holds anything, items
                // added later to the per-type lists are not seen until it is cleared or replaced,
                // and a scene with no actions rebuilds an empty list on every read.
                if (_parameters.Count == 0)
                {
                    // The per-type lists are appended in this fixed sequence, which matters only
                    // as the tiebreak for equal order values after sorting.
                    _parameters.AddRange(markUIParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(unfollowParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(fadeParameteres.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(unFadeParameteres.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(handParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(dragParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(unblockInterfaceParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(sayParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(moveParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(instantiateParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(followParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(focusParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(destroyParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(clickParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(changeInterfaceStateParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(blockInterfaceParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(uiHighlightParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(tweenParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(markParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(walkParameteres.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(highlightParameters.Cast<BaseParameters>().ToList());
                    _parameters.AddRange(eventParameters.Cast<BaseParameters>().ToList());
                    // OrderBy is a stable sort producing a new list, so entries sharing an order
                    // keep the append sequence; for example a fade and a say both at order 2 come
                    // out fade first, and items within one list keep their list order.
                    _parameters = _parameters.OrderBy(p => p.order).ToList();
                }
                // Returns the cached list itself, so changes a caller makes to it alter what later
                // reads see.
                return _parameters;
            }
            set
            {
                // Assigning replaces the cache wholesale; a non-empty list means reads bypass the
                // per-type lists, while an empty one makes the next read rebuild from them.
                _parameters = value;
            }
        }
    }
}
