/*
 * Waits for the player to click a chosen object before the step completes. Execute picks the
 * object by WindowTypeName, adds a TutorialUnit to it, and subscribes onClick to the static
 * TutorialUnit.OnMouseUpUnit event. onClick removes those units and reports sequence completion.
 * Update ends the wait the same way if the target disappears, and OnDisable and OnDestroyEvent
 * remove any units still attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Click
{
    public class ClickAct : BaseAct
    {
        /// <summary>
        /// Units this act added; null means no click is awaited, which also stops Update's checks.
        /// </summary>
        private List<TutorialUnit> unit;
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);
            if (parameters.Target == null)
            {
                Complete();
                return;
            }

            unit = new List<TutorialUnit>();
            
            checkParalelComplete();
            switch (((ClickParameters)parameters).WindowTypeName)
            {
                case UIHighlight.UIHighlightParameters.WindowType.ConstructionWindow:
                    ClickConstructionItemByOrder();
                    break;
                case UIHighlight.UIHighlightParameters.WindowType.ProductionWindow:
                    ClickProductionItemByOrder();
                    break;
                case UIHighlight.UIHighlightParameters.WindowType.ShopWindow:
                    ClickShopItemByOrder();
                    break;
                case UIHighlight.UIHighlightParameters.WindowType.NaN:
                    CustomClick();
                    break;
                default:
                    throw new Exception("Unknown WindowType");
            }
        }

        public void CustomClick()
        {
            // Every collider under the target becomes clickable. Because the event is static, a
            // mouse-up on any TutorialUnit, added here or elsewhere, ends the wait.
            var allColliders = this.parameters.Target.GetComponentsInChildren<Collider>();
            foreach (var collider in allColliders)
            {
                unit.Add(collider.gameObject.AddComponent<TutorialUnit>());
            }

            TutorialUnit.OnMouseUpUnit += onClick;
        }

        private void onClick()
        {
            TutorialUnit.OnMouseUpUnit -= onClick;
            foreach (var tutorialUnit in unit)
            {
                Destroy(tutorialUnit);
            }
            unit = null;
            checkSequenceComplete();
        }

        public void Update()
        {
            if (unit != null)
            {
                // Treats a destroyed or inactive target as a click, so the step does not wait on
                // an object the player can no longer reach.
                if (!(this.parameters.Target && this.parameters.Target.active))
                    onClick();
            }
        }

        private void ClickShopItemByOrder()
        {
            // Uses whatever ShopWindow currently highlights rather than ItemOrderInGrid. With no
            // highlighted item, or no UIButton under it, nothing is marked but the handler is
            // still subscribed.
            var shopItem = ShopWindow.HighlightedShopItem;
            if (shopItem != null && shopItem.gameObject.GetComponentInChildren<UIButton>() != null)
                unit.Add(shopItem.gameObject.GetComponentInChildren<UIButton>().gameObject.AddComponent<TutorialUnit>());
            TutorialUnit.OnMouseUpUnit += onClick;
        }
        
        private void ClickConstructionItemByOrder()
        {
            var window = WindowManager.instance.GetWindow(WindowUtility.constructWindow) as SingleWindow;
            var allUnits = new List<ConstructionItem>();
            allUnits.AddRange(window.grid.GetComponentsInChildren<ConstructionItem>());
            // ItemOrderInGrid counts from 1 here: a value of 3 marks allUnits[2], and the prefix
            // decrement stores 2 back into the parameters.
            unit.Add(allUnits[--((ClickParameters) parameters).ItemOrderInGrid].gameObject.AddComponent<TutorialUnit>());
            TutorialUnit.OnMouseUpUnit += onClick;
        }
        private void ClickProductionItemByOrder()
        {
            var window = WindowManager.instance.GetWindow(WindowUtility.productionWindow) as ProductionWindow;
            // Unlike the construction grid, ItemOrderInGrid is a 0-based index into prodItems.
            var item = window.prodItems[((ClickParameters) parameters).ItemOrderInGrid];
            if (item != null && item.gameObject.GetComponentInChildren<UIButton>() != null)
                unit.Add(item.gameObject.GetComponentInChildren<UIButton>().gameObject.AddComponent<TutorialUnit>());
            TutorialUnit.OnMouseUpUnit += onClick;

        }

        /// <summary>
        /// Cleans up when disabled mid-wait, skipping units already destroyed with their objects.
        /// </summary>
        public override void OnDisable()
        {
            base.OnDisable();
            TutorialUnit.OnMouseUpUnit -= onClick;
            if (unit != null)
            {
                foreach (var tutorialUnit in unit)
                {
                    if (tutorialUnit != null)
                    {
                        Destroy(tutorialUnit);
                    }
                }
            }

            unit = null;
        }

        public override void OnDestroyEvent()
        {
            if (unit != null)
            {
                foreach (var tutorialUnit in unit)
                {
                    Destroy(tutorialUnit);
                }
            }
        }
    }
}
