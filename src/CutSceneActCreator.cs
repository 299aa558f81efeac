/*
 * Turns one cut-scene step's parameters into a live act component. The step's Acts value picks the
 * component type, and the case decides which GameObject carries it. Most cases ask
 * TutorialTargetManager for the step's target and write it into parameters.Target, where the act
 * reads it later. Some cases always build an empty GameObject instead, and some build one only
 * when no target is found. CutSceneNew calls CreateAct once per step and then passes the same
 * parameters object to the act's Execute.
 */
#region using

using GameDataModel;
using TutorialScripts.NewCutScene;
using TutorialScripts.NewCutScene.Click;
using UnityEngine;

#endregion

/// <summary>
/// В этот класс добавляем новые дейтсвия
/// </summary>
static class CutSceneActCreator
{
    /// <summary>
    /// Returns null for any Acts value that has no case here, and CutSceneNew.StartAction then
    /// skips that step. The lookup result is stored on parameters, so it stays on the step's data
    /// object after the act is built.
    /// </summary>
    public static IAct CreateAct(BaseParameters parameters)
    {
        IAct CurrentAct = null;
        switch (parameters.act)
        {
            // Cases of this pattern (MarkAct, Highlight, Tween, WalkTo, SayAct, FollowAct,
            // UnFollowAct, DestroyAct, MoveAct) add the component straight to whatever getTarget
            // returns. They therefore need the step to resolve to an existing object, unlike the
            // fallback cases such as FocusAct below.
            case Acts.MarkAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Mark.MarkAct>();
                break;

            case Acts.Highlight:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.HighLight.HighlightAct>();
                break;

            case Acts.Tween:
				parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Tween.TweenAct>();
                break;

            case Acts.WalkTo:
				parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.WalkTo.WalkAct>();
                break;
            // The fallback gives the act a new empty GameObject when no target resolves, so
            // parameters.Target is not null when the act executes. The same fallback is used for
            // UIHighlightAct, ClickAct, HandAct, MarkUIAct and DragAct.
            case Acts.FocusAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Focus.FocusAct>();
				break;

            case Acts.SayAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Say.SayAct>();
                break;
            // ChangeInterfaceState, BlockInterface, UnblockInterface, Instantiate, Fade, UnFade,
            // Delay and EventAct steps make no target lookup at all and always get a fresh empty
            // GameObject. Because of this, the Target == null branch in ChangeInterfaceStateAct
            // and BlockInterfaceAct is not taken for steps built here.
            case Acts.ChangeInterfaceStateAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.ChangeInterfaceState.ChangeInterfaceStateAct>();
                break;

            case Acts.FollowAct:
				parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Follow.FollowAct>();
                break;

            case Acts.UnFollowAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Unfollow.UnfollowAct>();
                break;

            case Acts.BlockInterfaceAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.BlockInterface.BlockInterfaceAct>();
                break;

            case Acts.UnblockInterfaceAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.UnblockInterface.UnblockInterfaceAct>();
                break;

            case Acts.UIHighlightAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.UIHighlight.UIHighlightAct>();
                break;
            
            case Acts.ClickAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                // Unlike the other fallback cases, the ClickAct component goes on its own new
                // GameObject. parameters.Target keeps the resolved target, or the empty fallback,
                // which ClickAct searches for colliders and watches for deactivation.
                CurrentAct = new GameObject().AddComponent<ClickAct>();
                break;

            case Acts.InstantiateAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Instantiate.InstantiateAct>();
                break;

            // The act sits on the very object it will destroy; DestroyAct.Execute relies on Unity
            // deferring that destruction.
            case Acts.DestroyAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Destroy.DestroyAct>();
                break;
            
            case Acts.FadeAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.WalkTo.FadeAct>();
                break;

            case Acts.UnFadeAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.UnFade.UnFadeAct>();
                break;

            case Acts.MoveAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Mark.MoveAct>();
                break;

            case Acts.HandAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Hand.HandAct>();
                break;

            case Acts.MarkUIAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.MarkUI.MarkUIAct>();
                break;
            case Acts.DragAct:
                parameters.Target = TutorialTargetManager.getTarget(parameters);
                if (parameters.Target == null)
                {
                    parameters.Target = new GameObject();
                }
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Mark.DragAct>();    
                break;
            case Acts.Delay:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.UnFade.DelayAct>();   
                break;

            case Acts.EventAct:
                parameters.Target = new GameObject();
                CurrentAct = parameters.Target.AddComponent<TutorialScripts.NewCutScene.Event.EventAct>();   
                break;
        }

        // Still null here when parameters.act matched no case.
        return CurrentAct;
    }
}
