using System;
using System.Collections.Generic;
using System.IO;
using App.Cheats;
using App.Editor.Events;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.animation
{
	/// <summary>
	/// All animator definitions by name, and the editable registry of their categories and
	/// per-sequence FPS.
	/// Data read (paths under Assets/Resources/Common, ".txt"):
	/// - Animation/engineMeshAnimator and Animation/meshAnimator: {"atlases": [{"path"}]}, each path
	///   the atlas texture, with the animator file at path + "MA";
	/// - an animator file: "format" ("meshAnimator" or "splineAnimator") and "objects", each
	///   definition with its "name" ("atlas" defaults to the path it was listed under);
	/// - Config/animatorRegistry: "categories" [{"name"}], "objects" [{"name", "category",
	///   "fps" [{"sequence", "fps"}]}].
	/// </summary>
	public static class AnimatorRegistry
	{
		private static readonly Str[] str_indexPaths = { Str.create("Animation/engineMeshAnimator"), Str.create("Animation/meshAnimator") };
		private static readonly Str str_registryPath = Str.create("Config/animatorRegistry");
		private const string REGISTRY_FILE = "Assets/Resources/Common/Config/animatorRegistry.txt";

		private static readonly Dictionary<Str, JsonSerializer> myObjects = new Dictionary<Str, JsonSerializer>();
		private static readonly Dictionary<Str, AnimatorType> myTypes = new Dictionary<Str, AnimatorType>();
		private static readonly List<Str> myObjectNames = new List<Str>();

		private static readonly List<string> myCategories = new List<string>();
		private static readonly Dictionary<string, string> myObjectCategories = new Dictionary<string, string>();
		private static readonly Dictionary<string, Dictionary<string, int>> myFPS = new Dictionary<string, Dictionary<string, int>>();

		#region registry (categories and FPS)

		public static void loadRegistry()
		{
			myCategories.Clear();
			myObjectCategories.Clear();
			myFPS.Clear();

			JsonSerializer registry = JsonSerializer.createFromTextFile(str_registryPath, false);
			if (registry == null)
			{
				return;
			}

			JsonSerializer.Array categories = registry.getArray("categories");
			for (int i = 0; categories != null && i < categories.size(); i++)
			{
				addCategory(categories.getItem(i).getString("name"));
			}

			JsonSerializer.Array objects = registry.getArray("objects");
			for (int i = 0; objects != null && i < objects.size(); i++)
			{
				JsonSerializer item = objects.getItem(i);
				string name = item.getString("name");
				string category = item.getString("category");
				if (category.Length > 0)
				{
					setObjectCategoryToRegistry(name, category);
				}
				JsonSerializer.Array fps = item.getArray("fps");
				for (int j = 0; fps != null && j < fps.size(); j++)
				{
					setFPSToRegistry(name, fps.getItem(j).getString("sequence"), fps.getItem(j).getInt("fps"));
				}
			}
		}

		public static void saveRegistry()
		{
			JsonSerializer registry = new JsonSerializer();
			JsonSerializer.Array categories = registry.addArray("categories");
			for (int i = 0; i < myCategories.Count; i++)
			{
				categories.addItem().add("name", myCategories[i]);
			}

			List<string> names = new List<string>(myObjectCategories.Keys);
			foreach (string name in myFPS.Keys)
			{
				if (!names.Contains(name))
				{
					names.Add(name);
				}
			}
			names.Sort(StringComparer.Ordinal);

			JsonSerializer.Array objects = registry.addArray("objects");
			for (int i = 0; i < names.Count; i++)
			{
				JsonSerializer item = objects.addItem();
				item.add("name", names[i]);
				string category;
				if (myObjectCategories.TryGetValue(names[i], out category))
				{
					item.add("category", category);
				}
				Dictionary<string, int> sequences;
				if (myFPS.TryGetValue(names[i], out sequences))
				{
					JsonSerializer.Array fps = item.addArray("fps");
					foreach (KeyValuePair<string, int> pair in sequences)
					{
						JsonSerializer entry = fps.addItem();
						entry.add("sequence", pair.Key);
						entry.add("fps", pair.Value);
					}
				}
			}

			Directory.CreateDirectory(Path.GetDirectoryName(REGISTRY_FILE));
			new TextFile(REGISTRY_FILE).writeAllContent(registry.serialize());
		}

		/// <summary>
		/// The FPS the registry sets for the sequence, or -1 when it sets none.
		/// </summary>
		public static int getFPSFromRegistry(string objectName, string sequenceName)
		{
			Dictionary<string, int> sequences;
			int fps;
			if (myFPS.TryGetValue(objectName, out sequences) && sequences.TryGetValue(sequenceName, out fps))
			{
				return fps;
			}
			return -1;
		}

		public static void setFPSToRegistry(string objectName, string sequenceName, int fps)
		{
			Dictionary<string, int> sequences;
			if (!myFPS.TryGetValue(objectName, out sequences))
			{
				sequences = new Dictionary<string, int>();
				myFPS.Add(objectName, sequences);
			}
			sequences[sequenceName] = fps;
		}

		public static void setObjectCategoryToRegistry(string objectName, string category)
		{
			myObjectCategories[objectName] = category;
			addCategory(category);
		}

		public static void removeObjectCategoryFromRegistry(string objectName)
		{
			myObjectCategories.Remove(objectName);
		}

		/// <summary>
		/// The registry's category for the object, else the one its definition names, else "".
		/// </summary>
		public static string getCategory(Str objectName)
		{
			string category;
			if (objectName != null && myObjectCategories.TryGetValue(objectName.String, out category))
			{
				return category;
			}
			JsonSerializer data = getJson(objectName);
			if (data == null)
			{
				return string.Empty;
			}
			return data.getString("category", data.getString("t"));
		}

		/// <summary>
		/// Every known category: those the registry lists and those objects are in.
		/// </summary>
		public static List<string> getCategories()
		{
			List<string> result = new List<string>(myCategories);
			for (int i = 0; i < myObjectNames.Count; i++)
			{
				string category = getCategory(myObjectNames[i]);
				if (category.Length > 0 && !result.Contains(category))
				{
					result.Add(category);
				}
			}
			return result;
		}

		public static List<string> getNotEmptyCategories()
		{
			List<string> result = new List<string>();
			List<string> categories = getCategories();
			for (int i = 0; i < categories.Count; i++)
			{
				if (getTypesForCategory(categories[i]).Count > 0)
				{
					result.Add(categories[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// The names of the animators in the category.
		/// </summary>
		public static List<Str> getTypesForCategory(string category)
		{
			List<Str> result = new List<Str>();
			for (int i = 0; i < myObjectNames.Count; i++)
			{
				if (getCategory(myObjectNames[i]) == category)
				{
					result.Add(myObjectNames[i]);
				}
			}
			return result;
		}

		private static void addCategory(string category)
		{
			if (!string.IsNullOrEmpty(category) && !myCategories.Contains(category))
			{
				myCategories.Add(category);
			}
		}

		#endregion

		#region definitions

		public static void loadObjectsData()
		{
			myObjects.Clear();
			myTypes.Clear();
			myObjectNames.Clear();

			for (int i = 0; i < str_indexPaths.Length; i++)
			{
				JsonSerializer index = JsonSerializer.createFromTextFile(str_indexPaths[i], false);
				JsonSerializer.Array atlases = index == null ? null : index.getArray("atlases");
				for (int j = 0; atlases != null && j < atlases.size(); j++)
				{
					loadAnimatorFile(atlases.getItem(j).getStr("path"));
				}
			}
		}

		private static void loadAnimatorFile(Str atlasPath)
		{
			JsonSerializer file = JsonSerializer.createFromTextFile(Str.create(atlasPath.String + "MA"), false);
			if (file == null)
			{
				Debug.LogWarning("Animator file not found: " + atlasPath + "MA");
				return;
			}

			AnimatorType type = parseType(file.getString("format"));
			JsonSerializer.Array objects = file.getArray("objects");
			for (int i = 0; objects != null && i < objects.size(); i++)
			{
				JsonSerializer data = objects.getItem(i);
				if (Str.isNullOrEmpty(data.getStr("atlas")))
				{
					data.add("atlas", atlasPath);
				}
				register(data, type);
			}
		}

		private static AnimatorType parseType(string format)
		{
			return format == AnimatorType.splineAnimator.ToString() ? AnimatorType.splineAnimator : AnimatorType.meshAnimator;
		}

		private static void register(JsonSerializer data, AnimatorType type)
		{
			Str name = data.getStr("name");
			if (!myObjects.ContainsKey(name))
			{
				myObjectNames.Add(name);
			}
			myObjects[name] = data;
			myTypes[name] = type;
		}

		/// <summary>
		/// Adds (or replaces) a definition made at run time, such as a composite just saved by the
		/// editor. atlas, when given, becomes its texture; its "category" goes into the registry.
		/// </summary>
		public static void registerNewObject(JsonSerializer data, Str atlas, bool save)
		{
			if (atlas != null)
			{
				data.add("atlas", atlas);
			}
			register(data, parseType(data.getString("format")));

			string category = data.getString("category");
			if (category.Length > 0)
			{
				setObjectCategoryToRegistry(data.getString("name"), category);
			}
			if (save)
			{
				saveRegistry();
			}
		}

		/// <summary>
		/// The definition of the animator, or null when there is none.
		/// </summary>
		public static JsonSerializer getJson(Str objectName)
		{
			JsonSerializer data;
			if (objectName != null && myObjects.TryGetValue(objectName, out data))
			{
				return data;
			}
			return null;
		}

		/// <summary>
		/// Whether the animator exists and, when sequenceName is given, has that sequence.
		/// </summary>
		public static bool isObjectExists(Str objectName, Str sequenceName)
		{
			JsonSerializer data = getJson(objectName);
			if (data == null)
			{
				return false;
			}
			return sequenceName == null || getSequenceSerializer(data, sequenceName) != null;
		}

		/// <summary>
		/// The sequence of the definition with that name, else its first camera variant
		/// ("name/N"), else null.
		/// </summary>
		public static JsonSerializer getSequenceSerializer(JsonSerializer data, Str sequenceName)
		{
			JsonSerializer.Array sequences = data.getArray("sequences");
			if (sequences == null)
			{
				return null;
			}
			string cameraPrefix = sequenceName.String + "/";
			JsonSerializer cameraVariant = null;
			for (int i = 0; i < sequences.size(); i++)
			{
				JsonSerializer sequence = sequences.getItem(i);
				string name = sequence.getString("name");
				if (name == sequenceName.String)
				{
					return sequence;
				}
				if (cameraVariant == null && name.StartsWith(cameraPrefix, StringComparison.Ordinal))
				{
					cameraVariant = sequence;
				}
			}
			return cameraVariant;
		}

		/// <summary>
		/// A frame from its JSON: pivot (px, py) and size (w, h) in world units, atlas rectangle
		/// (u, v, cu, cv), and "r" 1 when the sprite is stored turned by 90 degrees in the atlas.
		/// </summary>
		public static Frame readFrame(JsonSerializer.Array frames, int index)
		{
			JsonSerializer data = frames.getItem(index);
			Frame frame = new Frame();
			frame.myPivot = new Vector2(data.getFloat("px"), data.getFloat("py"));
			frame.mySize = new Vector2(data.getFloat("w"), data.getFloat("h"));
			frame.myUV = new Vector2(data.getFloat("u"), data.getFloat("v"));
			frame.myUVSize = new Vector2(data.getFloat("cu"), data.getFloat("cv"));
			frame.myRotated = data.getInt("r") == 1;

			float left = -frame.myPivot.x;
			float bottom = -frame.myPivot.y;
			frame.vertices[0] = new Vector3(left, bottom, 0f);
			frame.vertices[1] = new Vector3(left, bottom + frame.mySize.y, 0f);
			frame.vertices[2] = new Vector3(left + frame.mySize.x, bottom + frame.mySize.y, 0f);
			frame.vertices[3] = new Vector3(left + frame.mySize.x, bottom, 0f);

			float u0 = frame.myUV.x;
			float v0 = frame.myUV.y;
			float u1 = u0 + frame.myUVSize.x;
			float v1 = v0 + frame.myUVSize.y;
			if (frame.myRotated)
			{
				// The sprite's x runs along the atlas's v and its y against the atlas's u.
				frame.uv[0] = new Vector2(u1, v0);
				frame.uv[1] = new Vector2(u0, v0);
				frame.uv[2] = new Vector2(u0, v1);
				frame.uv[3] = new Vector2(u1, v1);
			}
			else
			{
				frame.uv[0] = new Vector2(u0, v0);
				frame.uv[1] = new Vector2(u0, v1);
				frame.uv[2] = new Vector2(u1, v1);
				frame.uv[3] = new Vector2(u1, v0);
			}
			return frame;
		}

		#endregion

		#region creation

		/// <summary>
		/// A new animator from its definition: of the given type, else the kind its file names.
		/// An unknown name gives null with returnNull, else the error animator (a small marked
		/// circle). isForced makes it run on gameplay time.
		/// </summary>
		public static BaseObject createFromResource(Str objectName, bool isForced = false, bool returnNull = false, Type type = null)
		{
			JsonSerializer data = getJson(objectName);
			if (data == null)
			{
				if (returnNull)
				{
					return null;
				}
				Debug.LogWarning("Animator not found: " + objectName);
				return MeshAnimator.createErrorAnimator(objectName);
			}
			if (type == null)
			{
				type = myTypes[objectName] == AnimatorType.splineAnimator ? typeof(SplineAnimator) : typeof(MeshAnimator);
			}
			return create(type, objectName, data, isForced);
		}

		public static T createFromResource<T>(Str objectName, bool isForced = false, bool returnNull = false, Type type = null) where T : BaseObject
		{
			if (type == null && typeof(T) != typeof(BaseObject))
			{
				type = typeof(T);
			}
			return createFromResource(objectName, isForced, returnNull, type) as T;
		}

		/// <summary>
		/// A mesh animator from a definition given in place (a composite's "baseJson").
		/// </summary>
		public static BaseObject createFromJson(JsonSerializer data, bool isForced)
		{
			return create(typeof(MeshAnimator), data.getStr("name"), data, isForced);
		}

		private static BaseObject create(Type type, Str objectName, JsonSerializer data, bool isForced)
		{
			BaseObject animator = BaseObject.createObject<BaseObject>(type, true);
			animator.setName(objectName);
			StopHandlerComponent stopHandler = animator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
			if (stopHandler != null)
			{
				stopHandler.isForced = isForced;
			}
			animator.unSerialize(data);

			MeshAnimator meshAnimator = animator as MeshAnimator;
			if (meshAnimator != null)
			{
				meshAnimator.setSequence(meshAnimator.getDefaultSequence(), false);
			}
			return animator;
		}

		#endregion
	}
}
