/*
 * Runs a drag exercise. It adds a TutorialUnit to either an item in the product field window grid
 * or the target itself, then listens to TutorialUnit's static mouse-down and mouse-up events. A
 * drag succeeds when the target is within 1.5 units of ToPosition, checked on release or, with
 * listenOnMove, every frame while dragging. Success disposes the unit and signals sequence
 * completion. A short release starts Rewind, which may rewind the cutscene and then destroys this
 * act. pointWasAchieved prevents completing twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TutorialScripts.NewCutScene.UIHighlight;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Mark
{
    public class DragAct : BaseAct
    {
        private TutorialUnit unit;
        /// <summary>
        /// True between mouse down and mouse up; Update tracks the position only while this is set.
        /// </summary>
        private bool isMoving;
        private DragParameters dragParams;
        /// <summary>
        /// The target position recorded in Update during the drag; the release check measures its
        /// distance from ToPosition.
        /// </summary>
        private Vector3 lastPos;
        /// <summary>
        /// Set once the goal is reached or the quest completes. It blocks repeat completion and
        /// makes a pending Rewind exit.
        /// </summary>
        bool pointWasAchieved;
        Coroutine rewindCoro;
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);
            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            dragParams = (DragParameters)parameters;

            checkParalelComplete();

            // Any window type other than the two handled throws, and the mouse handlers are then
            // never subscribed.
            switch (((DragParameters)this.parameters).WindowTypeName)
            {
                case UIHighlightParameters.WindowType.ProductFieldWindow:
                    HighlighProductFieldWindow();
                    break;
                case UIHighlightParameters.WindowType.NaN:
                    CustomDrag();
                    break;
                default:
                    throw new Exception("Unknown WindowType");
            } 

            // The events are static, so DisposeUnit and OnDestroyEvent must unsubscribe to stop
            // this act from reacting to later drags.
            TutorialUnit.OnMouseDownUnit += OnMauseDownHandler;
            TutorialUnit.OnMouseUpUnit += OnMauseUpHandeler;

        }

        private void HighlighProductFieldWindow()
        {
            ProductFieldWindow prod;
            prod = WindowManager.instance.GetWindow(WindowUtility.productFieldWindow) as ProductFieldWindow;
            // ItemOrderInGrid indexes prodItems. If that slot holds null, unit stays unassigned.
            PlantItem item = prod.prodItems[((DragParameters)parameters).ItemOrderInGrid];
            if (item != null)
            {
                unit = item.gameObject.AddComponent<TutorialUnit>();
            }
        }
        private void CustomDrag()
        {
            unit = ((DragParameters)parameters).Target.AddComponent<TutorialUnit>();
        }

        void OnMauseDownHandler()
        {
            isMoving = true;
        }

        public override void onQuestCompletemplete(object sender, QuestEventArgs e)
        {
            // Runs only once: a quest completion that arrives after the drag goal was reached is
            // ignored, and the base handler is not called.
            if (!pointWasAchieved)
            {
                if(rewindCoro != null)
                {
                    // Any exception from stopping the rewind coroutine is only logged, so the
                    // completion below still runs.
                    try
                    {
                        this.StopCoroutine(rewindCoro);
                    }
                    catch
                    {
                        Debug.Log("crash");
                    }
                }
                pointWasAchieved = true;
                DisposeUnit();
                base.onQuestCompletemplete(sender, e);
            }
        }

        private void Update()
        {

            if (isMoving && !pointWasAchieved)
            {
                // The position is recorded even when listenOnMove is off, so the release check has
                // the latest value.
                lastPos = dragParams.Target.transform.position;

                if (!dragParams.listenOnMove)
                   return;

                // A distance under 1.5 counts as arrival. For example, ToPosition (5, 0, 0) with
                // the target at (4, 1, 0) gives about 1.41, which completes.
                float dist = Vector3.Distance(dragParams.ToPosition, lastPos);
                if(dist < 1.5f)
                {
                    pointWasAchieved = true;
                    DisposeUnit();
                    checkSequenceComplete();
                }
            }
        }

        void OnMauseUpHandeler()
        {
            isMoving = false;
            float dist = Vector3.Distance(dragParams.ToPosition, lastPos);

            // Same 1.5-unit test as in Update, measured against the last position recorded while
            // dragging.
            if(dist < 1.5f)// done
            {
                pointWasAchieved = true;
                DisposeUnit();
                checkSequenceComplete();
                return;
            }
            // A failed drop schedules Rewind, and rewindCoro is kept so that a later quest
            // completion can stop it.
            if(!pointWasAchieved)
                rewindCoro = this.StartCoroutine(Rewind());

            if (pointWasAchieved)
            {
                DisposeUnit();
                checkSequenceComplete();
            }
        }

        /// <summary>
        /// Unsubscribes both static handlers and destroys the TutorialUnit component, not the
        /// target object.
        /// </summary>
        public void DisposeUnit()
        {
            TutorialUnit.OnMouseDownUnit -= OnMauseDownHandler;
            TutorialUnit.OnMouseUpUnit -= OnMauseUpHandeler;
            UnityEngine.Object.Destroy(unit);
        }


        public IEnumerator Rewind()
        {
            // Waits for the current quest-complete delay, which gives a quest completion the
            // chance to set pointWasAchieved first.
            yield return new WaitForSeconds(QuestManager.instance.currentQuestCompleteDelay);
            // If the point was reached during the wait, this act is kept and no rewind runs.
            if (pointWasAchieved)
                yield break;
            if (CutSceneNew.CurrentScene != null && dragParams.rewind)
            {
                // Rewinds only when a scene is active and rewind is enabled, passing rewindNum
                // (default 3).
                CutSceneNew.CurrentScene.Rewind(dragParams.rewindNum);
            }

            if (pointWasAchieved)
                yield break;

            // Whether or not a rewind happened, the act then tears itself down: handlers are
            // removed, the unit is destroyed, and this component is destroyed.
            DisposeUnit();
            OnDestroyEvent();
            UnityEngine.Object.Destroy(this);
        }


        /// <summary>
        /// Disabling the act also unsubscribes and destroys the unit, so a disabled act stops
        /// reacting to drags.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            OnDestroyEvent();
        }

        public override void OnDestroyEvent()
        {
            TutorialUnit.OnMouseDownUnit -= OnMauseDownHandler;
            TutorialUnit.OnMouseUpUnit -= OnMauseUpHandeler;
            UnityEngine.Object.Destroy(unit);
        }
    }

    [Serializable]
    public class DragParameters : BaseParameters
    {
        /// <summary>
        /// Not stored by Unity's serializer, so it must be set in code before Execute for the
        /// product-window route.
        /// </summary>
        public int ItemOrderInGrid { get; set; }

        public float Time = 2.5f;
        public Vector3 FromPosition = Vector3.zero;
        public Vector3 ToPosition = Vector3.zero;
        public UIHighlightParameters.WindowType WindowTypeName;
        public int rewindNum = 3;
        public bool rewind;
        public bool listenOnMove;
    }
}
