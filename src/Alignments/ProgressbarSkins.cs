/*
 * Parsing any string into a ProgressbarSkin throws NullArgumentException naming the input, and
 * registration under ProgressbarSkinEnumName adds nothing.
 */
using UnityEngine;
using App.Cheats;

namespace Alignments
{
	public static partial class ProgressbarSkins
	{
		public static ProgressbarSkin ParseProgressbarSkin(string aa)
		{
			
			throw new NullArgumentException("wrong enum value: " + aa);
		}

		public const string ProgressbarSkinEnumName = "ProgressbarSkinEnum";
		
		public static void RegisterProgressbarSkins()
		{
		}
		
		
		
	}
}
