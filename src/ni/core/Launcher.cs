/*
 * On Awake, destroys any existing BOOT_MANAGER_HOLDER object and creates a new one under this
 * persistent object. It then adds the boot manager component whose class name comes from the
 * config and keeps it for getBootManager.
 */
using System;

using Alignments;
using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace ni.core
{
	[ExecuteInEditMode]
	public class Launcher : MonoBehaviour
	{
		#region runtime check
		private static bool myIsRuntime = true;

        public static bool isRuntime()
		{
			return  myIsRuntime;
		}
		#endregion

		// Boot manager only in runtime
		private BaseBootManager myBootManager;

		private void Awake()
		{
			GameObject connector = GameObject.Find("BOOT_MANAGER_HOLDER");
			if (connector != null)
			{
				BaseObject.destroy(connector, 0f);
			}

			DontDestroyOnLoad(gameObject);

			GameObject bootManagerHolder = new GameObject("BOOT_MANAGER_HOLDER");
			bootManagerHolder.transform.SetParent(transform);

			// Type.GetType needs an assembly-qualified name unless the type sits in the calling
			// assembly or mscorlib. The type must derive from BaseBootManager for the cast to
			// succeed.
			Type classType = Type.GetType(AppConfig2.GetBootManagerClass().String);
			myBootManager = (BaseBootManager)bootManagerHolder.AddComponent(classType);
		}

		public BaseBootManager getBootManager()
		{
			return myBootManager;
		}
	}
}
