using UnityEngine;

namespace ni.serialization
{
	/// <summary>
	/// Where the game's resources lie on disk.
	/// </summary>
	public static class ResourcePaths
	{
		public static string getResourcesDirectory()
		{
			return Application.dataPath + "/Resources/Common";
		}
	}
}
