/*
 * Draws attention to a sprite object by attaching a looping yellow-stars particle effect that
 * circles the sprite's bounds, then signals sequence completion after the configured time. Execute
 * starts MakeShine and keeps the particle object in a field. Completion does not remove the
 * particle; OnDestroyEvent destroys it. TweenObjectsSprite builds a pulsing copy of the sprite
 * instead: it tweens the copy's scale and position, then destroys it after the same time.
 */
using System.Collections;
using UnityEngine;

namespace TutorialScripts.NewCutScene.HighLight
{
    public class HighlightAct : BaseAct
    {
        GameObject particle;
        public override void Execute(BaseParameters parameters)
        {
            base.Execute(parameters);

            if (parameters.Target == null)
            {
                this.Complete();
                return;
            }

            checkParalelComplete();

            this.StartCoroutine(MakeShine(parameters.Target));
        }

        private IEnumerator TweenObjectsSprite(GameObject tweenObject)
        {
            SpriteRenderer originalSprRend = tweenObject.GetComponentInChildren<SpriteRenderer>();
            // The copy is a child created with worldPositionStays false, so it sits at the
            // parent's local origin and moves with the object.
            var substrate = new GameObject("SpriteHighlight");
			substrate.transform.SetParent(tweenObject.transform, false);
            SpriteRenderer sprRenCopy = substrate.AddComponent<SpriteRenderer>();
            sprRenCopy.sprite = originalSprRend.sprite;
            Texture baseTexture = GetComponentInChildren<Renderer>().material.GetTexture("_MainTex");
            Texture maskTexture = GetComponentInChildren<Renderer>().material.GetTexture("_AlphaMask");
            sprRenCopy.material = TutorialResources.instance.outlineMaterial;
            sprRenCopy.material.SetTexture("_MainTex", baseTexture);
            sprRenCopy.material.SetTexture("_AlphaMask", maskTexture);
            sprRenCopy.sortingLayerName = originalSprRend.sortingLayerName;
            // One below the original's sorting order, so the copy draws behind it in the same
            // layer.
            sprRenCopy.sortingOrder = originalSprRend.sortingOrder - 1;
            sprRenCopy.color = new Color(255, 255, 000, 154);

            TweenPosition tweenPos = substrate.AddComponent<TweenPosition>();
            TweenScale scale = substrate.AddComponent<TweenScale>();

            // The curve rises from 0 at the start to 1 at the midpoint and back to 0 at the end,
            // so both tweens go out and return within one duration. The tangent value is sin 45°,
            // about 0.707.
            AnimationCurve sinusoidal = new AnimationCurve();

            var sin30 = Mathf.Sin(45 * Mathf.Deg2Rad);
            sinusoidal.AddKey(new Keyframe(0, 0.0f, sin30, 1f));
            sinusoidal.AddKey(new Keyframe(0.5f, 1.0f, 0f, 0f));
            sinusoidal.AddKey(new Keyframe(1f, 0f, -sin30, 1f));

            scale.animationCurve = tweenPos.animationCurve = sinusoidal;

            // These targets are reached when the curve hits 1, at half the duration.
            scale.to = new Vector3(1.1f, 1.1f, 1.1f);
            tweenPos.to = new Vector3(0, -0.1f, 0);

            scale.duration = ((HighlightParameters)parameters).Time;
            tweenPos.duration = ((HighlightParameters)parameters).Time;

            tweenPos.ResetToBeginning();
            tweenPos.PlayForward();

            scale.ResetToBeginning();
            scale.PlayForward();

            // Waits the full duration, then removes the copy if it still exists before reporting
            // completion.
            yield return new WaitForSeconds(((HighlightParameters)parameters).Time);
            if( substrate != null)
                Destroy(substrate);
            checkSequenceComplete();
        }


        IEnumerator MakeShine(GameObject shineObject)
        {
            // The particle is parented to the sprite's transform with worldPositionStays false, so
            // the path below is expressed in the sprite's local space.
            particle = GameObject.Instantiate(ParticleManager.instance.GetParticle(ParticleType.YellowStarsSelection));
            ParticleSystem[] partSyst = particle.GetComponentsInChildren<ParticleSystem>();

            SpriteRenderer sprite = shineObject.transform.GetComponentInChildren<SpriteRenderer>();

            particle.transform.SetParent(sprite.transform, false);

            string layer = sprite.sortingLayerName;
            int orderInLayer = sprite.sortingOrder;

            foreach (var item in partSyst)
            {
                Renderer rend = item.GetComponent<Renderer>();
                // Cloud-tagged renderers keep their own sorting layer but still get the raised
                // sorting order.
                if (rend.gameObject.tag != "Cloud")
                {
                    rend.sortingLayerName = layer;
                }
                // Five above the sprite's order: a sprite at order 10 gives particles order 15, so
                // the stars draw over it.
                rend.sortingOrder = orderInLayer + 5;
            }

            // sprite.bounds is in the sprite's local space, which matches the local ("islocal")
            // path.
            Bounds bounds = sprite.sprite.bounds;

            float zOffset = -0.3f;
            Vector3[] path = new Vector3[5];

            // Five points trace the rectangle from min to top-left to max to bottom-right and back
            // to min, all at min z plus -0.3. The closing point equals the first, so each loop
            // restarts where it ended.
            path[0] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z + zOffset);
            path[1] = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z + zOffset);
            path[2] = new Vector3(bounds.max.x, bounds.max.y, bounds.min.z + zOffset);
            path[3] = new Vector3(bounds.max.x, bounds.min.y, bounds.min.z + zOffset);
            path[4] = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z + zOffset);

            // One lap takes 3 s and repeats. HighlightParameters.Time only controls when
            // completion is reported, not the lap speed.
            iTween.MoveTo(particle, iTween.Hash("islocal", true, "looptype", iTween.LoopType.loop,
                "path", path, "easetype", iTween.EaseType.linear, "movetopath", false, "time", 3));

            yield return new WaitForSeconds(((HighlightParameters)parameters).Time);
            checkSequenceComplete();


        }

        public override void OnDestroyEvent()
        {
            if (particle != null)
            {
                Destroy(particle);
            }
        }
    }
}
