/*
 * Cutscene step that draws attention to a UI element. For the construction or production window,
 * it has that window highlight the item at ItemOrderInGrid and completes after one second. For
 * NaN, it finds an object by name and places a pulsing outline sprite behind its first UISprite,
 * which stays until OnDestroyEvent removes it. A null target completes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TutorialScripts.NewCutScene.UIHighlight
{
    public class UIHighlightAct : BaseAct
    {
        public UISprite outlineSprite;
        /// <summary>
        /// Created on the first MakeItemOutline call and reused by every restart after it.
        /// </summary>
        private TweenScale tweenScale;
        GameObject newOutlineGO;

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            switch (((UIHighlightParameters)this.parameters).WindowTypeName)
            {
                case UIHighlightParameters.WindowType.ConstructionWindow:

                    StartCoroutine(HighlightConstructionItemByOrder());
                    break;

                case UIHighlightParameters.WindowType.ProductionWindow:

                    StartCoroutine(HighlightProductionItemByOrder());
                    break;

                case UIHighlightParameters.WindowType.NaN:
                    customHighlight();
                    break;

                default:
                    // ProductFieldWindow and ShopWindow exist in the enum but have no case, so
                    // they end up here and throw.
                    throw new System.Exception("Unknown WindowType");
            }
        }

        /// <summary>
        /// An empty Name highlights nothing. With no queued windows, the search runs over every
        /// interface group's objects. Otherwise it scans this act's own child transforms, repeating
        /// the same scan once per queued entry. The first name match is highlighted and the search
        /// stops.
        /// </summary>
        void customHighlight()
        {
            if (string.IsNullOrEmpty(parameters.Name))
            {
                return;
            }

            List<WindowQueueObject> windowQueue = WindowManager.instance.WindowsQueue;

            if (windowQueue.Count == 0)
            {
                foreach (KeyValuePair<Group, bool> group in InterfaceManager.instance.groups)
                {
                    foreach (GameObject gameObj in group.Key.objects)
                    {
                        if (gameObj != null && gameObj.name == parameters.Name)
                        {
                            HighLight(gameObj.transform);
                            return;
                        }
                    }
                }
            }
            else
            {
                foreach (WindowQueueObject windowQueueObject in windowQueue)
                {
                    Transform[] children = transform.GetComponentsInChildren<Transform>();

                    foreach (Transform child in children)
                    {
                        if (child.name == parameters.Name)
                        {
                            HighLight(child);
                            return;
                        }
                    }
                }
            }
        }

        void HighLight(Transform child)
        {
            // Uses the first UISprite on the match or below it; when there is none, no outline
            // object is built.
            UISprite uisprite = child.GetComponentInChildren<UISprite>();

            if (uisprite != null)
            {
                newOutlineGO = new GameObject();

                newOutlineGO.transform.parent = uisprite.transform.parent;
                newOutlineGO.transform.position = uisprite.transform.position;

                outlineSprite = newOutlineGO.AddComponent<UISprite>();
                outlineSprite.type = uisprite.type;
                outlineSprite.atlas = uisprite.atlas;
                outlineSprite.spriteName = "GlowBttn";
                // The outline is 30 units larger on each axis than the source; for example, 100 by
                // 40 becomes 130 by 70.
                outlineSprite.SetDimensions((int)uisprite.localSize.x + 30, (int)uisprite.localSize.y + 30);
                newOutlineGO.transform.localScale = uisprite.transform.localScale;
                newOutlineGO.transform.localPosition = uisprite.transform.localPosition;
                // One depth below the source, so it draws behind it.
                outlineSprite.depth = uisprite.depth - 1;

                // Reparenting through transform.parent keeps the world position, so the outline
                // stays over the source while sitting under the target.
                newOutlineGO.transform.parent = parameters.Target.transform;
            }
            MakeItemOutline();
        }

        public void MakeItemOutline()
        {
            // The tween and the tint are set up once; later calls only restart the tween.
            if (tweenScale == null)
            {
                tweenScale = outlineSprite.gameObject.AddComponent<TweenScale>();
                tweenScale.style = UITweener.Style.PingPong;

                outlineSprite.color = Colors.HexToColor("DCFB94FF");

                tweenScale.from = new Vector3(1f, 1f, 1f);
                tweenScale.to = new Vector3(1.09f, 1.19f, 1.09f);
                tweenScale.duration = 0.25f;
            }

            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();

            // Together with onCompleteCallback, this forms a loop: the 0.25 second ping-pong scale
            // restarts every 0.3 seconds for as long as this component runs coroutines.
            StartCoroutine(onCompleteCallback());
        }

        public IEnumerator onCompleteCallback()
        {
            yield return new WaitForSeconds(0.3f);

            MakeItemOutline();
        }

        IEnumerator HighlightConstructionItemByOrder()
        {
            SingleWindow window = WindowManager.instance.GetWindow(WindowUtility.constructWindow) as SingleWindow;

            List<ConstructionItem> constructionItems = new List<ConstructionItem>();
            constructionItems.AddRange(window.grid.GetComponentsInChildren<ConstructionItem>());

            ((UIHighlightParameters)this.parameters).ItemOrderInGrid--;
            constructionItems[((UIHighlightParameters)this.parameters).ItemOrderInGrid].HighlightItemButtons();

            yield return new WaitForSeconds(1f);
            checkSequenceComplete();
        }

        IEnumerator HighlightProductionItemByOrder()
        {
            ProductionWindow window = WindowManager.instance.GetWindow(WindowUtility.productionWindow) as ProductionWindow;

            // Here ItemOrderInGrid is used as a zero-based index with no decrement, unlike the
            // construction case.
            ProductionItem item = window.prodItems[((UIHighlightParameters)this.parameters).ItemOrderInGrid];
            if (item != null)
            {
                window.HighLightItem(item);
            }
            else
            {
                Debug.Log("Такого айтема нет");
            }
            yield return new WaitForSeconds(1f);
            checkSequenceComplete();
        }

        public override void OnDestroyEvent()
        {
            // Removes the outline built by HighLight; nothing happens when none was built.
            if (newOutlineGO != null)
            {
                Destroy(newOutlineGO);
                outlineSprite = null;
            }
        }
    }
}
