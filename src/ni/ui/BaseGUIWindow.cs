/*
 * Helpers for Unity immediate-mode GUI that draw buttons, toggles and labels capped at the width
 * their style needs for the given text, so layout groups do not stretch them.
 */
using UnityEngine;

namespace ni.ui
{
    public class BaseGUIWindow : MonoBehaviour
    {
        public BaseGUIWindow()
        {
        }

        // GUI element which adjusts its width to the width of the displayed text
        public bool buttonClamped(string text, GUIStyle style)
        {
            return GUILayout.Button(text, style,
            GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));
        }

        public bool toggleClamped(bool state, string text, GUIStyle style)
        {
            return GUILayout.Toggle(state, text, style,
            GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));
        }

        /// <summary>
        /// Same as the text overload, but it measures a GUIContent, so any image in the content
        /// counts toward the width.
        /// </summary>
        public bool toggleClamped(bool state, GUIContent content, GUIStyle style, params GUILayoutOption[] par)
        {
            return GUILayout.Toggle(state, content, style,
            GUILayout.MaxWidth(style.CalcSize(content).x));
        }

        public void labelClamped(string text, GUIStyle style)
        {
            GUILayout.Label(text, style,
            GUILayout.MaxWidth(style.CalcSize(new GUIContent(text)).x));
        }
    }
}
