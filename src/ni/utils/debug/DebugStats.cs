using ni.core;
using UnityEngine;

namespace ni.utils.debug
{
    /// <summary>
    /// Shows the frame rate in the top-left corner, below the build version line. The text is
    /// refreshed once per measuring interval of the boot manager.
    /// </summary>
    public class DebugStats : MonoBehaviour
    {
        private static readonly Rect myStatsRect = new Rect(0, 20, 200, 20);

        private string myText = string.Empty;

        public void onFutureIntervalUpdated()
        {
            myText = "FPS: " + BaseBootManager.Fps.ToString("0.0");
        }

        private void OnGUI()
        {
            GUIStyle style = new GUIStyle();
            style.fontSize = 12;
            style.normal.textColor = Color.white;
            GUI.Label(myStatsRect, myText, style);
        }
    }
}
