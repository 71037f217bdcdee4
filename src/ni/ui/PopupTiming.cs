using App.Jobs;
using Effects;
using ni.game.based;
using ScreenEvents;
using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// Delayed show and hide of a hover popup. A show waits showTimeout ms, a hide waits
	/// hideTimeout ms unless forced; a new request replaces the pending one. The popup then
	/// appears over showTweenDuration seconds, growing from nothing or fading in, and layout
	/// updates are locked while it does.
	/// </summary>
	public class PopupTiming
	{
		private readonly BaseObject myOwner;
		private readonly int myShowTimeout;
		private readonly int myHideTimeout;
		private readonly float myShowTweenDuration;

		private Job myShowJob;
		private Job myHideJob;
		private FloatTween myShowTween;
		private bool myShowTweenGrows;
		private Vector3 myFullScale;
		private bool myIsShown;

		public PopupTiming(BaseObject owner, int showTimeout, int hideTimeout, float showTweenDuration)
		{
			myOwner = owner;
			myShowTimeout = showTimeout;
			myHideTimeout = hideTimeout;
			myShowTweenDuration = showTweenDuration;
		}

		/// <summary>
		/// True while the show tween runs; the popup should not be laid out again then.
		/// </summary>
		public bool LockUpdates { get; private set; }

		/// <summary>
		/// A popup still shown is hidden first, so the new content never appears at the old place.
		/// A negative showTimeOut means the default timeout. With grow set the popup scales up from
		/// nothing, otherwise it fades in.
		/// </summary>
		public void queueShowPopup(Callback show, Callback hide, int showTimeOut, bool grow)
		{
			cancelJobs();
			if (myIsShown)
			{
				stopTween();
				myIsShown = false;
				hide();
			}
			myShowJob = GameContext.PrimaryTicker.Add(showTimeOut < 0 ? myShowTimeout : showTimeOut, delegate
			{
				myShowJob = null;
				myIsShown = true;
				show();
				startShowTween(grow);
			}, "PopupTiming show");
		}

		/// <summary>
		/// A forced hide runs at once; otherwise it waits hideTimeOut ms, or the default timeout
		/// when that is negative. A pending show is dropped either way.
		/// </summary>
		public void queueHidePopup(bool forcedHide, Callback hide, int hideTimeOut)
		{
			cancelJobs();
			if (forcedHide)
			{
				stopTween();
				myIsShown = false;
				hide();
				return;
			}
			myHideJob = GameContext.PrimaryTicker.Add(hideTimeOut < 0 ? myHideTimeout : hideTimeOut, delegate
			{
				myHideJob = null;
				stopTween();
				myIsShown = false;
				hide();
			}, "PopupTiming hide");
		}

		/// <summary>
		/// Drops pending jobs and the running tween, leaving the popup as it is.
		/// </summary>
		public void destroy()
		{
			cancelJobs();
			stopTween();
		}

		private void startShowTween(bool grow)
		{
			stopTween();
			if (myShowTweenDuration <= 0f)
			{
				return;
			}
			DisplayObject display = myOwner as DisplayObject;
			Vector3 scale = myOwner.transform.localScale;
			myShowTweenGrows = grow;
			myFullScale = scale;
			LockUpdates = true;
			myShowTween = new FloatTween(myShowTweenDuration, 0f, 1f, null, delegate(object value)
			{
				float k = (float)value;
				if (grow)
				{
					myOwner.transform.localScale = new Vector3(scale.x * k, scale.y * k, scale.z);
				}
				else if (display != null)
				{
					display.setAlpha(k);
				}
			}, false);
			myShowTween.SetOnComplete(delegate
			{
				myShowTween = null;
				LockUpdates = false;
			});
			TweenManager.Add(myShowTween);
		}

		/// <summary>
		/// A tween cut short leaves the popup at full size and alpha.
		/// </summary>
		private void stopTween()
		{
			if (myShowTween != null)
			{
				myShowTween.destroy(true);
				myShowTween = null;
				DisplayObject display = myOwner as DisplayObject;
				if (myShowTweenGrows)
				{
					myOwner.transform.localScale = myFullScale;
				}
				else if (display != null)
				{
					display.setAlpha(1f);
				}
			}
			LockUpdates = false;
		}

		private void cancelJobs()
		{
			if (myShowJob != null)
			{
				GameContext.PrimaryTicker.Cancel(myShowJob);
				myShowJob = null;
			}
			if (myHideJob != null)
			{
				GameContext.PrimaryTicker.Cancel(myHideJob);
				myHideJob = null;
			}
		}
	}
}
