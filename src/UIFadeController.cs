/*
 * Shows a sprite and drives its opacity. OnEnable replays the assigned tween over Time seconds,
 * and disabling hides the sprite and stops that tween. Fade and Unfade each replace any earlier
 * TweenAlpha with a new one that runs from the sprite's current alpha to 1 or to 0. A fade started
 * partway through therefore continues from the present opacity instead of jumping.
 */
using UnityEngine;

public class UIFadeController : MonoBehaviour {

    public UITweener tween;
    public UISprite sprite;
	public float Time = 2.5f;
    private TweenAlpha tweenAlpha;

		/// <summary>
		/// The tween and sprite start off, so nothing is visible until the object is enabled or
		/// Fade or Unfade is called.
		/// </summary>
		private void Awake()
		{
			tween.enabled = false;
            sprite.enabled = false;
		}
	
		private void OnEnable()	
		{
		    sprite.enabled = true;
			tween.duration = Time;
			tween.ResetToBeginning();
			tween.PlayForward();
		}

        public void Fade()
        {
            // Destroy takes effect at the end of the frame, so the old and new TweenAlpha can
            // exist side by side until then.
            if(tweenAlpha!=null)
                Destroy(tweenAlpha);
            tweenAlpha = gameObject.AddComponent<TweenAlpha>();

            sprite.enabled = true;

            tweenAlpha.from = sprite.color.a;
            tweenAlpha.to = 1f;
            tweenAlpha.duration = Time;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }

        public void Unfade()
        {
            if (tweenAlpha != null)
                Destroy(tweenAlpha);
            tweenAlpha = gameObject.AddComponent<TweenAlpha>();
            sprite.enabled = true;
            tweenAlpha.from = sprite.color.a;
            tweenAlpha.to = 0;
            tweenAlpha.duration = Time;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }

		void OnDisable()
		{
			this.DisableManualy ();
		}

        public void playReverse()
        {
            tween.PlayReverse();
        }

		public void DisableManualy()
		{
			tween.enabled = false;
            sprite.enabled = false;
		}
}
