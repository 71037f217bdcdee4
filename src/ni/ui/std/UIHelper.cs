using UnityEngine;

namespace ni.ui.std
{
    /// <summary>
    /// Helpers for screen-space panels drawn by Unity's UI.
    /// </summary>
    public static class UIHelper
    {
        private const string CANVAS_NAME = "Canvas";

        /// <summary>
        /// The scene's overlay canvas, created and kept across scene loads on first use.
        /// </summary>
        public static GameObject getOrCreateCanvas()
        {
            GameObject canvas = GameObject.Find(CANVAS_NAME);
            if (canvas == null)
            {
                canvas = new GameObject(CANVAS_NAME);
                canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                Object.DontDestroyOnLoad(canvas);
            }
            return canvas;
        }
    }
}
