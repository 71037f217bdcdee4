/*
 * Parsing any string into a HoverableSpriteSkin throws NullArgumentException naming the input, and
 * registration under HoverableSpriteObjectSkinEnumName adds no values.
 */
using UnityEngine;
using App.Cheats;

namespace Alignments
{
	public static partial class HoverableSpriteSkins
	{
		public static HoverableSpriteSkin ParseHoverableSpriteSkin(string aa)
		{
			
			throw new NullArgumentException("wrong enum value: " + aa);
		}

		public const string HoverableSpriteObjectSkinEnumName = "HoverableSpriteObjectSkinEnum";
		
		public static void RegisterHoverableSpriteSkins()
		{
		}
		
		
		
	}
}
