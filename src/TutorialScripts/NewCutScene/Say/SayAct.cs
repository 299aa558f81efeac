/*
 * Cutscene step that shows a localized line in a dialog box over its target. It finishes when the
 * tutorial window closes or when its time runs out. Execute adds a UnitDialogBox to the target,
 * and Update keeps the box's spawn point on the target every frame. Both the window-close handler
 * and the timer call checkSequenceComplete. A null target completes the step at once.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Say
{
    public class SayAct : BaseAct
    {
        UnitDialogBox dialogBox;
        private GameObject instantiateArrow;

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                Complete();
                return;
            }
            checkParalelComplete();

            string message = Lang.localeDictionary[((SayParameters)this.parameters).Locale];
            UnitDialogBox box = parameters.Target.AddComponent<UnitDialogBox>();
            box.DialogPrefab = PrefabsManager.instance.dialogBox;
            dialogBox = box;

            TalkDialogManager.Instance.ShowDialog(message, box, ((SayParameters)this.parameters).Time, ((SayParameters)this.parameters).skipEnabled);

            // The static event stays subscribed until the tutorial window closes, and the handler
            // ignores every other window.
            Window.OnCloseWindow += onWindowClose;
            StartCoroutine(onTimeComplete());
        }

        void onWindowClose(Window wnd, bool CascadeClose)
        {
            if (wnd == WindowManager.instance.GetWindow(WindowUtility.tutorialWindow))
            {
                Window.OnCloseWindow -= onWindowClose;
                TalkDialogManager.Instance.release(this.dialogBox);
                checkSequenceComplete();
            }
        }

        IEnumerator onTimeComplete()
        {
            // Waits 0.2 seconds longer than the display time; for example, a Time of 3 gives 3.2
            // seconds before completion.
            yield return new WaitForSeconds(((SayParameters)this.parameters).Time + 0.2f);
            checkSequenceComplete();
            Destroy(gameObject.GetComponent<UnitDialogBox>());
        }

        public void Update()
        {
            if (dialogBox != null)
            {
                // Recomputed each frame from the target's position plus PivotOffset, so the box
                // keeps up with a moving target.
                dialogBox.DialogSpawn = parameters.Target.transform.position + ((SayParameters)this.parameters).PivotOffset;
            }
        }

        public override void OnDestroyEvent()
        {
           
        }
    }
}
