using System.Collections.Generic;
using App.Jobs;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.cursor
{
    /// <summary>
    /// The game's own mouse cursors: textures Textures/cursors/&lt;frame&gt; of the Common
    /// resources, picked by index; reset goes back to the system cursor.
    /// </summary>
    public class CursorManager
    {
        private const string CURSORS_PATH = "Textures/cursors/";

        private readonly List<Texture2D> myCursors = new List<Texture2D>();

        public void readCursorTextures(List<string> frames)
        {
            myCursors.Clear();
            for (int i = 0; i < frames.Count; i++)
            {
                myCursors.Add(GameContext.ProfileStore.LoadCommonResource<Texture2D>(Str.create(CURSORS_PATH + frames[i])).Asset());
            }
        }

        /// <summary>
        /// An index without a loaded texture keeps the current cursor.
        /// </summary>
        public void setCursor(int index)
        {
            if (index >= 0 && index < myCursors.Count)
            {
                Cursor.SetCursor(myCursors[index], Vector2.zero, CursorMode.Auto);
            }
        }

        public void resetCursor()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
}
