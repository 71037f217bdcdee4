using Alignments;
using App.Jobs;
using ScreenEvents;

namespace App.Cheats
{
	/// <summary>
	/// The game clock and the gameplay block. Real time follows the frame loop; game time moves by
	/// real time times the time scale, and stands still while gameplay is paused or the click
	/// blocker is on. Every change of that state fires GameplayPauseEvent. The clock readers take
	/// true for the game clock (gameplay tickers, tweens and level time) and false for the real
	/// one (menus and transitions, which go on while gameplay is paused).
	/// </summary>
	public static class ClickBlocker
	{
		private static float realTime;

		private static float gameTime;

		private static float realDelta;

		private static float gameDelta;

		private static float lastRealtime = -1f;

		private static float timeScale = 1f;

		private static bool paused;

		private static bool blocked;

		private static bool windowOpened;

		private static bool soundsPaused;

		/// <summary>
		/// Advances both clocks to the given Time.realtimeSinceStartup; the first call only starts
		/// the clock.
		/// </summary>
		public static void advance(float realtimeSinceStartup)
		{
			realDelta = 0f;
			if (lastRealtime >= 0f && realtimeSinceStartup > lastRealtime)
			{
				realDelta = realtimeSinceStartup - lastRealtime;
			}
			lastRealtime = realtimeSinceStartup;
			gameDelta = isActive() ? 0f : realDelta * timeScale;
			realTime += realDelta;
			gameTime += gameDelta;
		}

		/// <summary>
		/// Seconds this frame lasted on the game clock (true) or the real one (false).
		/// </summary>
		public static float getDeltaTime(bool gameClock)
		{
			return gameClock ? gameDelta : realDelta;
		}

		/// <summary>
		/// Seconds on the game clock (true) or the real one (false).
		/// </summary>
		public static float getTime(bool gameClock)
		{
			return gameClock ? gameTime : realTime;
		}

		public static float getTimeScale()
		{
			return timeScale;
		}

		public static void setTimeScale(float scale)
		{
			timeScale = scale;
		}

		public static void setPaused(bool pause)
		{
			bool wasActive = isActive();
			paused = pause;
			notify(wasActive);
		}

		public static bool isPaused()
		{
			return paused;
		}

		/// <summary>
		/// Turns the click blocker on or off; while it is on, gameplay stands as when paused.
		/// </summary>
		public static void setActive(bool active)
		{
			bool wasActive = isActive();
			blocked = active;
			notify(wasActive);
		}

		/// <summary>
		/// True while gameplay is paused or the click blocker is on.
		/// </summary>
		public static bool isActive()
		{
			return paused || blocked;
		}

		/// <summary>
		/// Marks a popup as open over the level; it does not stop the game clock.
		/// </summary>
		public static void isWindowOpened(bool opened)
		{
			windowOpened = opened;
		}

		/// <summary>
		/// True while something holds the player's control: a pause, the click blocker or an open
		/// popup.
		/// </summary>
		public static bool isPlayerControlActive()
		{
			return isActive() || windowOpened;
		}

		/// <summary>
		/// Set while the application is paused or out of focus; the select sound stays silent
		/// then.
		/// </summary>
		public static void PauseSounds(bool pause)
		{
			soundsPaused = pause;
		}

		/// <summary>
		/// Plays the button click sound, unless sounds are paused and respectPause is set.
		/// </summary>
		public static void playSelectSound(bool respectPause)
		{
			if (respectPause && soundsPaused)
			{
				return;
			}
			GameContext.SceneRouter.playSound(AppConfig2.GetDefaultButtonClickSound().String);
		}

		private static void notify(bool wasActive)
		{
			if (wasActive != isActive())
			{
				GameContext.Events.fireEvent(new GameplayPauseEvent());
			}
		}
	}
}
