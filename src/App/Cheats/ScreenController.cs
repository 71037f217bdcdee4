/*
 * Keeps the game window's size, fullscreen state and position in step with the display.
 * CheckDisplayChanges polls the display and fires an event on each change. The listeners re-run
 * SetFullScreen and schedule a recenter of the window. When the target size differs from the
 * current one, requestResolution applies it and fires ResolutionChangedEvent, whose listener
 * reconfigures the camera and recenters the window.
 */
using System;
using System.Runtime.InteropServices;
using Alignments;
using App.Jobs;
using ScreenEvents;
using UnityEngine;

namespace App.Cheats
{
	public class ScreenController
	{
        int widthOfScreen;
        int heightOfScreen;
        bool isFullScreen;

        [DllImport("user32.dll")]
        static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

		static IntPtr hWnd2 = IntPtr.Zero;

		public ScreenController()
		{
            GameContext.Events.registerListener<ResolutionChangedEvent>(OnResolutionChanged);
            GameContext.Events.registerListener<DisplaySizeChangedEvent>(OnSystemResolutionChanged);
            GameContext.Events.registerListener<FullScreenChangedEvent>(OnFullscreenChanged);
		}

		/// <summary>
		/// wasResized is a countdown: while it is nonzero, the call re-queues itself on the primary
		/// ticker with delay 0. Starting at 5, the resolution is applied after five such hops.
		/// </summary>
		void requestResolution(int wasResized, bool isFullscreen, int width, int height)
		{
			if (wasResized == 0)
			{
				Screen.SetResolution(width, height, isFullscreen);
				GameContext.Events.fireEvent(new ResolutionChangedEvent());
			}
			else
			{
                GameContext.PrimaryTicker.Add(0, delegate {
					requestResolution(wasResized - 1, isFullscreen, width, height);
				}, "_setScreenSize", false, 0);
			}
		}

		/// <summary>
		/// The cached size and flag start at 0 and false. The first call therefore fires
		/// DisplaySizeChangedEvent, and also FullScreenChangedEvent if the game is already
		/// fullscreen.
		/// </summary>
		public void CheckDisplayChanges()
		{
            int fullWidth = Display.main.systemWidth;
            int fullHeight = Display.main.systemHeight;
			if (fullWidth != widthOfScreen
			   || fullHeight != heightOfScreen)
			{
				GameContext.Events.fireEvent(new DisplaySizeChangedEvent());
				widthOfScreen = fullWidth;
				heightOfScreen = fullHeight;
			}
			bool isFullScreen = Screen.fullScreen;
			if (isFullScreen != this.isFullScreen)
            {
				GameContext.Events.fireEvent(new FullScreenChangedEvent());
				this.isFullScreen = isFullScreen;
			}
		}

		/// <summary>
		/// Windowed example on a 1920x1080 display: 1920/1.1 = 1745.45 and 1080/1.1 = 981.8,
		/// truncated to 1745x981. If the screen already matches, only the camera is reconfigured.
		/// </summary>
		public void SetFullScreen(bool isFullScreen, bool isBroadcast = false)
		{
            int WIDTH;
            if (isFullScreen)
            {
                WIDTH = Display.main.systemWidth;
            }
            else WIDTH = (int)(Display.main.systemWidth / 1.1f);
            int WIDTH2 = WIDTH;
            int HEIGHT;
            if (isFullScreen)
            {
                HEIGHT = Display.main.systemHeight;
            }
            else HEIGHT = (int)(Display.main.systemHeight / 1.1f);
            int HEIGHT2 = HEIGHT;
            if (Screen.height == HEIGHT2
				&& Screen.width == WIDTH2
			    && Screen.fullScreen == isFullScreen)
			{
				ConfigureCamera();
				if (isBroadcast == true)
				{
					GameContext.Events.fireEvent(new ResolutionChangedEvent());
				}
				return;
			}
            if (GameContext.BootManager() != null)
            {
                requestResolution(5, isFullScreen, WIDTH2, HEIGHT2);
            }
		}

		public static void SetWindowPosition(int x, int y, int width = 0, int height = 0)
		{
			if (hWnd2 == IntPtr.Zero)
			{
				hWnd2 = GetActiveWindow();
			}
			if (hWnd2 != IntPtr.Zero)
			{
				// Flag 1 is SWP_NOSIZE, so a zero width or height moves the window without
				// resizing it. The first nonzero window handle is cached for later calls.
				SetWindowPos(hWnd2, 0, x, y, width, height, ((width * height == 0) ? 1 : 0));
			}
		}

		Job job;
		void centeredScreen()
		{
			// Cancelling the pending job makes a burst of events recenter only once, after the
			// last one.
			if (job != null)
			{
				GameContext.PrimaryTicker.Cancel(job);
			}

			job = GameContext.PrimaryTicker.Add(200, _centeredScreen, "SetWindowPositionJob", false, 0);
		}

		private void OnResolutionChanged(ResolutionChangedEvent e)
		{
			ConfigureCamera();
			centeredScreen();
		}

		private void OnSystemResolutionChanged(DisplaySizeChangedEvent e)
		{
			SetFullScreen(Screen.fullScreen, false);
			centeredScreen();
		}

		private void OnFullscreenChanged(FullScreenChangedEvent e)
		{
			SetFullScreen(Screen.fullScreen, false);
			centeredScreen();
		}

		public void ConfigureCamera()
		{
			if (AppConfig2.IsAdjustCamera() && !GameContext.IsEditorRunning())
			{
				ni.camera.CameraUtils.adjustBetween_21x9_And_4x3(GameContext.MainCamera(), 5.4f);
			}
			ni.camera.CameraUtils.excludeLayer(GameContext.MainCamera(), "CompoundButton");
			ni.camera.CameraUtils.excludeLayer(GameContext.MainCamera(), "SlideArea");
			ni.camera.CameraUtils.excludeLayer(GameContext.MainCamera(), "Offscreen");
			ni.camera.CameraUtils.excludeLayer(GameContext.MainCamera(), "Offscreen1");
		}

		static void _centeredScreen()
		{
			if (Screen.fullScreen)
			{
				return;
			}

            // For a 1745x981 window on a 1920x1080 display, x = 175/2 = 87 and y = 99/3 = 33.
            SetWindowPosition((Display.main.systemWidth - Screen.width) / 2,
                (Display.main.systemHeight - Screen.height) / 3, 0, 0);

		}
	}
}
