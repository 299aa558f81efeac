/*
 * Makes a UIScrollView whose release goes to the centering component when one is attached. In that
 * case release recenters and finishes the drag without the bounds restriction.
 */
using UnityEngine;

public class CWScrollView : UIScrollView
{

	public override void Press (bool pressed)
	{
		// Presses from a controller scheme are ignored entirely.
		if (UICamera.currentScheme == UICamera.ControlScheme.Controller) return;

		if (onPress != null) onPress(pressed);

		if (smoothDragStart && pressed)
		{
			mDragStarted = false;
			mDragStartOffset = Vector2.zero;
		}

		if (enabled && NGUITools.GetActive(gameObject))
		{
			// Releasing the touch that owns the drag frees the drag so that another touch can take
			// it.
			if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;

			mCalculatedBounds = false;
			mShouldMove = shouldMove;
			// When the content has no room to move, the press is dropped before any press state is
			// stored.
			if (!mShouldMove)
				return;

			mPressed = pressed;

			if (pressed)
			{
				mMomentum = Vector3.zero;
				mScroll = 0f;

				DisableSpring();
				mLastPos = UICamera.lastWorldPosition;
				mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
				// The clip offset and position are rounded to whole units at press, so the drag
				// starts from aligned values.
				Vector2 co = mPanel.clipOffset;
				co.x = Mathf.Round(co.x);
				co.y = Mathf.Round(co.y);
				mPanel.clipOffset = co;
				Vector3 lp = mTrans.localPosition;
				lp.x = Mathf.Round(lp.x);
				lp.y = Mathf.Round(lp.y);
				mTrans.localPosition = lp;

				if (!smoothDragStart)
				{
					mDragStarted = true;
					mDragStartOffset = Vector2.zero;
					if (onDragStarted != null) onDragStarted();
				}
			}
			else
			{
				// When a child is snapped into the centre, release skips the bounds spring and
				// recenters instead, leaving the motion to the centering.
				if (centerOnChild)
				{
					centerOnChild.Recenter();
					if (mDragStarted && onDragFinished != null) { onDragFinished(); }
					return;
				}

				if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
				{
					RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
				}

				if (mDragStarted && onDragFinished != null) { onDragFinished(); }

				if (!mShouldMove && onStoppedMoving != null)
					onStoppedMoving();
			}
		}
	}
}
