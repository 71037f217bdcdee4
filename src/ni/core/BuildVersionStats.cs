/*
 * Draws "Build: " plus the build version as a 12-point white label in a 200 by 20 rectangle at the
 * screen's top-left on each OnGUI pass.
 */
using App.Jobs;
using UnityEngine;


namespace ni.core
{
    public class BuildVersionStats : MonoBehaviour
    {
        private static readonly Rect myBuildVersionRect = new Rect(0, 0, 200, 20);

        private GUIStyle getStyle()
        {
            GUIStyle style = new GUIStyle();
            style.fontSize = 12;
            style.normal.textColor = Color.white;
            return style;
        }

        private void OnGUI()
        {
            GUI.Label(myBuildVersionRect, "Build: " + GameContext.BuildVersion, getStyle());
        }
    }
}
