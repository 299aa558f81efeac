/*
 * Drives a worker's visuals and movement: walk scheduling, sprite fades, the resource-collecting
 * animation and the crafting work cycle inside a building. Initialize must run first; it creates
 * the status icon and subscribes to the walk's teleport event and the controller's status switch,
 * and OnDestroy removes both handlers. The work cycle is a callback chain: StartAnimationCycle
 * places the worker invisibly, walks a local path while fading in, arrival triggers the sit-down,
 * the GrabbingBehaviour hook starts a timed sit, the StandUpBehaviour hook walks back, and arrival
 * at the start point invokes the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Others;
using UnityEngine;

namespace Workers
{
    [RequireComponent(typeof (TechnoController))]
    [RequireComponent(typeof (TechnoModel))]
    public class TechnoView : MonoBehaviour
    {
        [SerializeField] protected Walk                walk;
        [SerializeField] protected Animator            animator;
        [SerializeField] protected SpriteRenderer      spriteRenderer;
        
        protected                  TechnoController    _controller;
        protected                  TechnoModel         _model;
        private                    WorkerFeedSample    _sample;
        
        /// <summary>
        /// Set per cycle and invoked once the worker is back at its start point;
        /// StopCraftingAnimation clears it, so an interrupted cycle does not report completion.
        /// </summary>
        private                    Action              _animationCycleCallback;
        private                    string              _currentAnimatorName;
        /// <summary>
        /// Used both as the wait before the cycle and to shorten the sitting time in
        /// SitAndWorkCycle.
        /// </summary>
        private                    float               _animationStartDelay;

        private const int GrabbingAnimationCyclesMaximum = 10;

        public virtual void Initialize(TechnoController controller, TechnoModel model)
        {
            _controller = controller;
            _model      = model;
            
            InitializeIcon();
            // A teleport of the walk fades the sprite back in.
            walk.OnTeleportHero += GoFromAlpha;
            
            walk.walkCenter = _model.replace.positionInGrid;
            
            StartCoroutine(StartWalk());
        }
        
        private void InitializeIcon()
        {
            var notificationObject = _model.CreateBasicNotification(PrefabsManager.instance.workerFeedSample);
            _sample                = notificationObject.GetComponent<WorkerFeedSample>();
            _sample.Initialize(_model.status);

            _controller.OnStatusSwitch += UpdateIcon;
        }
        
        /// <summary>
        /// Maps the resource's collect instrument to an animator bool parameter name; any other
        /// instrument uses Gather.
        /// </summary>
        private static string GetAnimationName(Resource resource)
        {
            switch (resource.collectInstrument)
            {
                case Resource.CollectInstrument.Axe:
                    return "Timber";
                case Resource.CollectInstrument.Pick:
                    return "Mining";
                default:
                    return "Gather";
            }
        }

        /// <summary>
        /// Restores bool, float and int parameters to their defaults; triggers have no case here,
        /// so a pending trigger stays set.
        /// </summary>
        public void ResetAnimation()
        {
            var parameters = animator.parameters;
            foreach (var parameter in parameters)
            {
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        animator.SetBool(parameter.name, parameter.defaultBool);
                        break;
                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(parameter.name, parameter.defaultFloat);
                        break;
                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(parameter.name, parameter.defaultInt);
                        break;
                }
            }
        }

        #region Walks

        protected void GoFromAlpha() { StartCoroutine(SmoothAlphaAnimation(false)); }

        /// <summary>
        /// Fades over 0.75 s of frame time: inAlpha true goes from opaque to transparent, false
        /// from transparent to opaque.
        /// </summary>
        private IEnumerator SmoothAlphaAnimation(bool inAlpha)
        {
            Debug.Log("++++++++++++++++ Personage Go Alpha. ToAlpha? = " + inAlpha);
            const float maxTime = 0.75f;
            var maxTimeRemaining = maxTime;

            while (maxTimeRemaining > 0)
            {
                // With inAlpha false and 0.25 s elapsed, remaining is 0.5 and progress is 1 -
                // 0.5/0.75 ≈ 0.33, so alpha ≈ 0.33.
                float timeProgress = inAlpha ? maxTimeRemaining / maxTime : 1 - maxTimeRemaining / maxTime;
                
                float alpha = Mathf.Lerp(0, 1, timeProgress);
                var   spriteRendererColor = spriteRenderer.color;
                spriteRendererColor         = new Color(spriteRendererColor.r, spriteRendererColor.g, spriteRendererColor.b, alpha);
                spriteRenderer.color        = spriteRendererColor;
                maxTimeRemaining -= Time.deltaTime;
                yield return null;
            }

            // The loop stops before reaching the end value, so the final alpha is set here; this
            // also resets the tint to white.
            spriteRenderer.color = inAlpha ? new Color(1f, 1f, 1f, 0f) : new Color(1f, 1f, 1f, 1f);
        }

        #endregion

        #region Resources

        public void StartResourceCollecting()
        {
            if (_model.attachedResource == null) return;

            var targetReplace       = _model.attachedResource.replace;
            var targetPosition      = targetReplace.positionInGrid;
            // The worker stands one cell right (x+1) and one cell down (y-1) of the resource, on
            // the resource's island.
            targetPosition.x++;
            targetPosition.y--;
            
            _model.replace.SetToPosition(targetPosition, targetReplace.unitIsland);
            StartCoroutine(ResourceCollecting());
        }

        /// <summary>
        /// Plays the collecting animation for about one second of frame time, then tells the
        /// controller the step is done.
        /// </summary>
        private IEnumerator ResourceCollecting()
        {
            OnResourceCollecting();

            float currentTime = 0f;
            
            while (currentTime < 1f)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
            
            _controller.OnCollectingProcessFinish();
        }

        private void OnResourceCollecting()
        {
            StopWalk();

            _currentAnimatorName = GetAnimationName(_model.attachedResource);

            ResetAnimation();
            animator.SetBool(_currentAnimatorName, true);
            
            // A scale of one clears any mirroring, such as the flip applied in SetWorkerPosition.
            transform.localScale = Vector3.one;
        }

        public void CreateResourceTextCount(Resource resourceUnit, int capacity)
        {
            // Passes collected and total: with resource capacity 10 and capacity 7, the hand gets
            // 3 and 10.
            resourceUnit.CreateHand(resourceUnit.capacity - capacity, resourceUnit.capacity);
        }

        public void UpdateResHand(Resource resource, int capacity)
        {
            resource.ResourceHand.UpdateCapacity(resource.capacity - capacity, resource.capacity);
        }

        #endregion

        #region Feeding

        public void StartSatietyAnimation()
        {
            walk.StopWalk();
            walk.SwitchAnimatorTrigger("Eat");
        }
        
        public void UpdateIcon(WorkerStatus status) { _sample.UpdateIcon(status); }

        #endregion

        #region Crafting

        public void StartCrafting(Unit productionUnit)
        {
            // The cast to Building throws InvalidCastException for any other unit type.
            _controller.AttachBuilding((Building) productionUnit);
            ResetAnimation();

            StopWalk();
            
            SetWorkerPosition(productionUnit.replace.positionInGrid);
        }

        private void SetWorkerPosition(Vector2 workerStartPosition)
        {
            _model.replace.SetToPosition(workerStartPosition, _model.replace.unitIsland);
            Replace.ScaleX(transform, true);
        }

        public void StopCrafting()
        {
            ResetAnimation();
            walk.IsWalkedNCarry = false;
            walk.StartWalk();
        }

        #endregion

        #region Walks

        /// <summary>
        /// С заданной задержкой по таймеру запускает прогулку воркера.
        /// </summary>
        public IEnumerator StartWalk()
        {
            // Each retry draws a fresh delay of 10 to 15 seconds.
            var randomTime = UnityEngine.Random.Range(10f, 15f);
            yield return new WaitForSeconds(randomTime);

            // If the walk is stopped, already running, or the unit comes from the shop, another
            // wait is queued instead of starting the walk.
            if (walk.walkStoped || walk.IsWalked || _model.replace.fromShop)
            {
                StartCoroutine(StartWalk());
                yield break;
            }

            walk.StartWalk();
        }

        public void StopWalk() { walk.StopWalk(); }
        
        #endregion
        
        #region AnimationCycle

        public void StartAnimationCycle(float startDelay, Unit attachedUnit, Action callback = null)
        {            
            // Stopping every coroutine on this view cancels pending walk retries, running fades
            // and any earlier cycle before the worker is hidden on the unit.
            StopAllCoroutines();
            
            _animationStartDelay = startDelay;
            
            TeleportInObject(attachedUnit);
            StartCoroutine(StartAnimationCycleWithDelay(attachedUnit, callback));
        }

        private IEnumerator StartAnimationCycleWithDelay(Unit attachedUnit, Action callback = null)
        {
            _animationCycleCallback = callback;
            yield return new WaitForSeconds(_animationStartDelay);
            
            var path = attachedUnit.LocalPathGrid.CreateLocalPath(_model.replace.positionInGrid, true);
            walk.WalkWithPath(path, false);
            // The handler unsubscribes itself on the first Stay, so each leg of the cycle keeps
            // only one subscription.
            walk.OnStateChange += OnArrivedToPlace;
            
            // The fade-in runs during the walk, because TeleportInObject left the sprite at alpha
            // 0.
            GoFromAlpha();
        }

        /// <summary>
        /// Когда воркер куда-то приходит (из Go Alpha), вызывает сиддаун или телепортацию.
        /// </summary>
        private void OnArrivedToPlace(WalkState state)
        {
            if (state != WalkState.Stay) return;
            
            walk.OnStateChange -= OnArrivedToPlace;

            // Unity's object check also counts a destroyed building as absent, in which case the
            // worker goes to the global grid.
            if (_model.attachedBuilding)
                StartSitDownAnimation();
            else
                TransferToGlobalGrid();
        }

        private void StartSitDownAnimation()
        {
            walk.SwitchAnimatorTrigger("StartWorkCycle");

            var grabbingBehaviour = animator.GetBehaviour<GrabbingBehaviour>();
            // GrabbingBehaviour clears its action after firing, so every sit-down needs this fresh
            // subscription.
            grabbingBehaviour.OnGrabbingBegin += OnGrabbingAnimationBegin;
        }

        private void OnGrabbingAnimationBegin() { StartCoroutine(SitAndWorkCycle()); }

        /// <summary>
        /// Цикл идла-заготовки-сбора в сарае.
        /// </summary>
        private IEnumerator SitAndWorkCycle()
        {
            // Sits for 10 s minus the rounded-up start delay: a delay of 3.4 s gives 10 - 4 = 6 s,
            // so delay plus sitting stays close to 10 s.
            yield return new WaitForSeconds(10f - Mathf.Ceil(_animationStartDelay));
            walk.SwitchAnimatorTrigger("StandUp");

            var standUpBehaviour = animator.GetBehaviour<StandUpBehaviour>();
            standUpBehaviour.OnEmptyStateEnter += OnStandUpAnimationFinish;
        }
        
        /// <summary>
        /// Когда воркер встал, переход в состояние прогулки по сараю.
        /// </summary>
        public void OnStandUpAnimationFinish()
        {
            // If the building was detached during the cycle, the worker leaves for the global grid
            // instead of walking back.
            if (!_model.attachedBuilding)
            {
                TransferToGlobalGrid();
                return;
            }
            
            var path = _model.attachedBuilding.LocalPathGrid.CreateLocalPath(_model.replace.positionInGrid, false);
            walk.WalkWithPath(path, true);

            walk.OnStateChange += OnArrivedToStartPoint;
        }

        private void OnArrivedToStartPoint(WalkState state)
        {
            if (state != WalkState.Stay) return;

            walk.OnStateChange -= OnArrivedToStartPoint;
            // For every worker except the first one in StartWorkAnimationCycle, the callback is
            // null.
            _animationCycleCallback?.Invoke();
        }

        /// <summary>
        /// With a hut, the worker fades out and starts a new cycle there with no callback; without
        /// one, it goes straight to the global grid.
        /// </summary>
        public void StopCraftingAnimation(float startDelay, Unit attachedHut)
        {
            _animationCycleCallback = null;
            
            StopAllCoroutines();
            
            if (attachedHut)
            {
                StartCoroutine(StopCraftingWithSmoothAlpha(startDelay, attachedHut));
                return;
            }
            
            TransferToGlobalGrid();
        }
        
        private IEnumerator StopCraftingWithSmoothAlpha(float startDelay, Unit attachedUnit)
        {
            // Waiting on the nested coroutine makes the new cycle start only after the fade-out
            // ends.
            yield return StartCoroutine(SmoothAlphaAnimation(true));
            StartAnimationCycle(startDelay, attachedUnit, null);
        }

        private void TeleportInObject(Unit unit)
        {
            StopWalk();
            
            spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
            _model.replace.SetToPosition(unit.replace.positionInGrid);
        }

        #endregion
        
        #region Transfer To Local Grid

        /// <summary>
        /// Телепортируется на свободный узел GlobalGrid.
        /// </summary>
        public void TransferToGlobalGrid()
        {
            // The worker's cell is freed only around the StartWalk call and filled again right
            // after. If the walk did not start, the worker triggers StandUp, fades out, moves to a
            // free node of the island grid and fades back in.
            var currentReplace = _model.replace;

            var replacePosition = currentReplace.positionInGrid;
            currentReplace.FreeNode(replacePosition);

            walk.StartWalk();
            
            currentReplace.FillNode(replacePosition);

            if (walk.IsWalked) return;
            
            walk.SwitchAnimatorTrigger("StandUp");

            var tooltip = FreeNodeSearching.NodeFinder.FindFreeNode(currentReplace.unitIsland.grid, currentReplace.positionInGrid);

            // Any search result other than Success leaves the worker where it stands.
            if (tooltip.Result != FreeNodeSearching.SearchResult.Success) return;

            StartCoroutine(TeleportToNode(tooltip.Position));
        }

        private IEnumerator TeleportToNode(Vector2 positionInGrid)
        {
            // The move waits for the fade-out to end, and the fade-in starts after it.
            yield return StartCoroutine(SmoothAlphaAnimation(true));
            
            _model.replace.SetToPosition(positionInGrid);

            StartCoroutine(SmoothAlphaAnimation(false));
        }

        #endregion
        
        private void OnDestroy()
        {
            // Removes the handlers added in Initialize and InitializeIcon.
            walk.OnTeleportHero -= GoFromAlpha;
            _controller.OnStatusSwitch -= UpdateIcon;
        }
    }
}
