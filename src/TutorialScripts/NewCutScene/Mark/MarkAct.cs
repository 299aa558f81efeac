/*
 * Points at a scene object with a sprite arrow that fades in above it and bobs vertically, then
 * signals sequence completion after MarkParameters.Time. The arrow is positioned through a
 * temporary parent link to the target and then detached, so it does not follow the target
 * afterwards. OnDestroyEvent, which also runs on disable, stops the arrow's tween and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TutorialScripts.NewCutScene.Mark
{
    public class MarkAct : BaseAct
    {
        GameObject instantiateArrow;

        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();

            float height;

            SpriteRenderer sprRend = parameters.Target.GetComponentInChildren<SpriteRenderer>();
            if(sprRend != null)
            {
                // Places the arrow half a unit above the top of the sprite's bounds; with no
                // SpriteRenderer, the height is 0 in the target's space.
                height = sprRend.sprite.bounds.max.y + 0.5f;
            }
            else
            {
                height = 0.0f;
            }


            instantiateArrow = new GameObject();
            instantiateArrow.name = "Arrow";

            SpriteRenderer spriteRenderer = instantiateArrow.AddComponent<SpriteRenderer>();
            spriteRenderer.material = MaterialManager.instance.fallingSpriteMaterial;
            
            spriteRenderer.sortingLayerName = "OverCloud";
            // The highest short value on the OverCloud layer, so the arrow draws over other
            // sprites in that layer.
            spriteRenderer.sortingOrder = short.MaxValue;
            spriteRenderer.sprite = TutorialResources.instance.arrowSprite;
            spriteRenderer.color = Colors.HexToColor("0xFFFFFF00");

            // Lifts the arrow by half its own texture height, converted at 0.01 units per pixel; a
            // 64-pixel-tall sprite gives 0.32.
            float arrowPivotOffset = spriteRenderer.sprite.textureRect.height / 2.0f * 0.01f;

            // Setting localPosition while parented places the arrow in the target's space, and
            // unparenting afterwards keeps that world position.
            instantiateArrow.transform.parent = parameters.Target.transform;
            instantiateArrow.transform.eulerAngles = new Vector3(-20, 0, 0);
            instantiateArrow.transform.localPosition = new Vector3(0, height + arrowPivotOffset, 0);
            instantiateArrow.transform.parent = null;

            TweenAlpha tweenAlpha = instantiateArrow.AddComponent<TweenAlpha>();
            tweenAlpha.ignoreTimeScale = false;
            // Fades from alpha 0 to 1 over 0.2 s. Because ignoreTimeScale is false, the fade
            // follows game time.
            tweenAlpha.from = 0f;
            tweenAlpha.to = 1f;
            tweenAlpha.duration = 0.2f;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();

            PunchPosition();

        }

        void PunchPosition()
        {
            Hashtable hash = new Hashtable();
            // Punches 1 unit on y over 1.7 s, repeating because of the loop type.
            var y = 1;
            hash.Add("y", y);
            hash.Add("looptype", iTween.LoopType.loop);
            hash.Add("time", 1.7f);
            hash.Add("oncomplete", "onPunchComplete");
            hash.Add("oncompletetarget", this.gameObject);
            iTween.PunchPosition(instantiateArrow, hash);

            // Completion is timed by MarkParameters.Time (default 0.5 s), not by the 1.7 s punch
            // cycle. The arrow keeps bobbing after completion until OnDestroyEvent.
            this.StartCoroutine(onPunchComplete());
        }

        private IEnumerator onPunchComplete()
        {
            yield return new WaitForSeconds(((MarkParameters)parameters).Time);
            checkSequenceComplete();
        }

        public override void OnDisable()
        {
            base.OnDisable();
            OnDestroyEvent();
        }

        public override void OnDestroyEvent()
        {
            iTween.Stop(instantiateArrow);
            Destroy(instantiateArrow);
        }
    }

    [Serializable]
    public class MarkParameters : BaseParameters
    {
        public float Time = 0.5f;
    }
}
