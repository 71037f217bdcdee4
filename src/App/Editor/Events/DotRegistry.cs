/*
 * Keeps dots in two layers: each component holds its own list of dots and a set of disabled ids,
 * while static tables hold the editor-wide dots read from JSON text files. LoadFromConfig empties
 * the static tables and refills them from a types file, an index file and one file per dot. It
 * sorts each dot into the local table or into the global list, the id table and the per-owner
 * lists. The publish methods clone a dot into those tables and write its file, and removal writes
 * the file again flagged as deleted. Static helpers also resolve named dots through an entity's
 * SerializerHolder and turn a dot offset into a world position.
 */
using App.Cheats;
using Alignments;

namespace App.Editor.Events
{
	public class DotRegistry : IComponent
	{
		private readonly ActionList<ni.game.spots.Dot> dots = new ActionList<ni.game.spots.Dot>(8);

		/// <summary>
		/// Holds ids only, so disabling a dot leaves it in dots, and EnableDot on an id that is not
		/// in the set does nothing.
		/// </summary>
		public readonly System.Collections.Generic.HashSet<long> disabledDotIds = new System.Collections.Generic.HashSet<long>();

		public override void Reset()
		{
			dots.Clear();
			disabledDotIds.Clear();
		}

		public ComponentList<ni.game.spots.Dot> GetDots()
		{
			return dots;
		}

		public override void OnDispose()
		{
		}

		public void EnableDot(long id)
		{
			disabledDotIds.Remove(id);
		}

		public void DisableDot(long id)
		{
			disabledDotIds.Add(id);
		}

		public bool IsDotDisabled(long id)
		{
			return disabledDotIds.Contains(id);
		}

		/// <summary>
		/// Scans the list in order and returns the first dot whose myData equals data, or null when
		/// none does.
		/// </summary>
		public ni.game.spots.Dot FindDotByData(ni.utils.str.Str data)
		{
			for (int i = 0; i < dots.GetCount(); i++)
			{
				if (dots.GetAt(i).myData == data)
				{
					return dots.GetAt(i);
				}
			}
			return null;
		}

		public void AddDot(ni.game.spots.Dot dot)
		{
			dots.Add(dot);
		}

		/// <summary>
		/// Clears the dot from the static tables first and writes its file as deleted, once for
		/// each matching global entry or once as a local dot. Only then does it drop the dot from
		/// this component's list.
		/// </summary>
		public void RemoveDot(ni.game.spots.Dot dot)
		{
			if (IsDotRegistered(dot))
			{
				RemoveDotEverywhere(dot);
			}
			if (dot.myIsLocalDot)
			{
				RemoveLocalDot(dot);
			}
			dots.Remove(dot);
		}

		/// <summary>
		/// Hands the given list to the component list's CopyTo and returns whatever that gives
		/// back.
		/// </summary>
		public System.Collections.Generic.List<ni.game.spots.Dot> AddDots(System.Collections.Generic.List<ni.game.spots.Dot> list)
		{
			return dots.CopyTo(list);
		}

		public ni.game.spots.Dot FindDotById(long id)
		{
			for (int i = 0; i < dots.GetCount(); i++)
			{
				if (dots.GetAt(i).myId == id)
				{
					return dots.GetAt(i);
				}
			}
			return null;
		}

		public static System.Collections.Generic.List<ni.utils.str.Str> GetDotTypes()
		{
			return dotTypes;
		}

		/// <summary>
		/// Walks the static global list, not any component's own dots, and stops at the first dot
		/// the visitor answers false for.
		/// </summary>
		public static void ForEachDot(App.Jobs.DotVisitor visitor)
		{
			for (int i = 0; i < globalDots.GetCount(); i++)
			{
				ni.game.spots.Dot dot = globalDots.GetAt(i);
				if (!visitor(dot))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Returns null for an owner that has no loaded or published global dot.
		/// </summary>
		public static ComponentList<ni.game.spots.Dot> GetDotsByOwner(ni.utils.str.Str owner)
		{
			return dotsByOwner.Get(owner);
		}

		/// <summary>
		/// Empties all five static tables before reading, so a missing file leaves its part empty
		/// rather than stale.
		/// </summary>
		public static void LoadFromConfig()
		{
			dotTypes.Clear();
			globalDots.Clear();
			registeredDots.Clear();
			dotsByOwner.Clear();
			localDots.Clear();
			ni.serialization.JsonSerializer jsonSerializer = ni.serialization.JsonSerializer.createFromTextFile(dotsConfigName);
			if (jsonSerializer != null)
			{
				ni.serialization.JsonSerializer.Array array = jsonSerializer.getArray("dotTypes");
				for (int i = 0; i < array.size(); i++)
				{
					ni.utils.str.Str type = array.getItem(i).getStr("type");
					dotTypes.Add(type);
				}
			}
			jsonSerializer = ni.serialization.JsonSerializer.createFromTextFile(dotsIndexName);
			if (jsonSerializer != null)
			{
				ni.serialization.JsonSerializer.Array array2 = jsonSerializer.getArray("allDots");
				for (int j = 0; j < array2.size(); j++)
				{
					ni.utils.str.Str str = array2.getItem(j).getStr("path");
					ni.serialization.JsonSerializer jsonSerializer2 = ni.serialization.JsonSerializer.createFromTextFile(str);
					// Skips files that fail to load or carry deleted set to true, which is how
					// removed dots stay gone after a reload.
					if (jsonSerializer2 != null && !jsonSerializer2.getBool("deleted"))
					{
						long id = jsonSerializer2.getLong("id");
						ni.game.spots.Dot dot = new ni.game.spots.Dot();
						dot.myId = id;
						dot.myData = jsonSerializer2.getStr("data");
						dot.myOwner = jsonSerializer2.getStr("owner");
						dot.myPosition = new UnityEngine.Vector3(jsonSerializer2.getFloat("x"), jsonSerializer2.getFloat("y"), jsonSerializer2.getFloat("z"));
						// Defaults to visible when the key is absent, which matches SaveDot
						// writing this key only when it is false.
						dot.myIsVisibleInEditor = jsonSerializer2.getBool("isVisibleInEditor", true);
						dot.myIsLockMovingInEditor = jsonSerializer2.getBool("lockMovingInEditor");
						dot.myIsLocalDot = jsonSerializer2.getBool("localDot");
						if (dot.myIsLocalDot)
						{
							RegisterLocalDot(dot);
						}
						else
						{
							RegisterGlobalDot(dot);
						}
					}
				}
			}
		}

		/// <summary>
		/// Does no duplicate check, so registering an id twice adds a second entry to globalDots
		/// and to the owner's list; RemoveDotEverywhere removes such entries by id.
		/// </summary>
		private static void RegisterGlobalDot(ni.game.spots.Dot dot)
		{
			globalDots.Add(dot);
			registeredDots.Put(dot.myId, dot);
			ni.utils.str.Str key = dot.myOwner;
			ActionList<ni.game.spots.Dot> ownerDots = dotsByOwner.Get(key);
			if (ownerDots == null)
			{
				ownerDots = new ActionList<ni.game.spots.Dot>(8);
				dotsByOwner.Put(dot.myOwner, ownerDots);
			}
			ownerDots.Add(dot);
		}

		private static void RegisterLocalDot(ni.game.spots.Dot dot)
		{
			localDots.Put(dot.myId, dot);
		}

		/// <summary>
		/// Writes one file per dot, named after its id; for example, id 42 goes to
		/// Assets/Resources/Common/Config/dots/42.txt. It then rebuilds the whole index through
		/// SaveDotsIndex, so every save rescans the folder.
		/// </summary>
		public static void SaveDot(ni.game.spots.Dot dot, bool deleted)
		{
			ni.serialization.JsonSerializer jsonSerializer = new ni.serialization.JsonSerializer();
			jsonSerializer.add("id", dot.myId);
			jsonSerializer.add("data", dot.myData.String);
			jsonSerializer.add("owner", dot.myOwner.String);
			jsonSerializer.add("x", dot.myPosition.x);
			jsonSerializer.add("y", dot.myPosition.y);
			jsonSerializer.add("z", dot.myPosition.z);
			if (!dot.myIsVisibleInEditor)
			{
				jsonSerializer.add("isVisibleInEditor", false);
			}
			jsonSerializer.add("lockMovingInEditor", dot.myIsLockMovingInEditor);
			if (dot.myIsLocalDot)
			{
				jsonSerializer.add("localDot", true);
			}
			// A deleted dot keeps its file with this flag, so the index still lists it but
			// LoadFromConfig skips it.
			if (deleted)
			{
				jsonSerializer.add("deleted", true);
			}
			TextFile file = new TextFile(dotsFolder + dot.myId + ".txt");
			file.writeAllContent(jsonSerializer.serialize());
			SaveDotsIndex();
		}

		public static void SaveDotTypes()
		{
			ni.serialization.JsonSerializer jsonSerializer = new ni.serialization.JsonSerializer();
			ni.serialization.JsonSerializer.Array types = jsonSerializer.addArray("dotTypes");
			foreach (ni.utils.str.Str type in dotTypes)
			{
				ni.serialization.JsonSerializer item = types.addItem();
				item.add("type", type.String);
			}
			// Overwrites the whole types file from dotTypes, writing one item with a type key per
			// entry in list order.
			string path = "Assets/Resources/Common/Config/dotsConfig.txt";
			TextFile file = new TextFile(path);
			file.writeAllContent(jsonSerializer.serialize());
		}

		/// <summary>
		/// Returns false for a dot that was never registered. Otherwise it compares positions with
		/// the registered copy, which PublishDot keeps as a separate clone; Unity's Vector3
		/// inequality ignores very small differences.
		/// </summary>
		public static bool IsDotMoved(ni.game.spots.Dot dot)
		{
			ni.game.spots.Dot registered = GetRegisteredDot(dot.myId);
			return registered != null && dot.myPosition != registered.myPosition;
		}

		public static bool IsDotRegistered(ni.game.spots.Dot dot)
		{
			return GetRegisteredDot(dot.myId) != null;
		}

		public static ni.game.spots.Dot GetRegisteredDot(long id)
		{
			return registeredDots.Get(id);
		}

		public static ni.game.spots.Dot GetLocalDot(long id)
		{
			return localDots.Get(id);
		}

		public static void PublishDot(ni.game.spots.Dot source)
		{
			// The clone keeps later edits to source from touching the registered copy, which
			// IsDotMoved relies on.
			ni.game.spots.Dot dot = source.clone();
			dot.myIsLocalDot = false;
			RegisterGlobalDot(dot);
			SaveDot(dot, false);
		}

		public static void PublishLocalDot(ni.game.spots.Dot source)
		{
			ni.game.spots.Dot dot = source.clone();
			dot.myIsLocalDot = true;
			RegisterLocalDot(dot);
			SaveDot(dot, false);
		}

		/// <summary>
		/// The backward loops keep indices valid while RemoveAt shifts later items. Each removed
		/// global entry is saved as deleted, and each of those saves rebuilds the index again.
		/// </summary>
		public static void RemoveDotEverywhere(ni.game.spots.Dot dot)
		{
			registeredDots.Remove(dot.myId);
			ni.utils.str.Str key = dot.myOwner;
			ActionList<ni.game.spots.Dot> ownerDots = dotsByOwner.Get(key);
			if (ownerDots != null)
			{
				// Matches by id, as the global pass below does, so the registered clone of a
				// published dot is found too.
				for (int i = ownerDots.GetCount() - 1; i >= 0; i--)
				{
					if (ownerDots.GetAt(i).myId == dot.myId)
					{
						ownerDots.RemoveAt(i);
					}
				}
			}
			for (int j = globalDots.GetCount() - 1; j >= 0; j--)
			{
				if (dot.myId == globalDots.GetAt(j).myId)
				{
					SaveDot(globalDots.RemoveAt(j), true);
				}
			}
		}

		/// <summary>
		/// Removes the table entry either way, but writes the deleted file only when the passed dot
		/// itself is flagged local.
		/// </summary>
		public static void RemoveLocalDot(ni.game.spots.Dot dot)
		{
			localDots.Remove(dot.myId);
			if (dot.myIsLocalDot)
			{
				SaveDot(dot, true);
			}
		}

		/// <summary>
		/// Matches dots by myData, and does nothing when str is empty or null; TypeIndex here is
		/// DotRegistry's own. The target first loses all its matching dots and then receives the
		/// same dot objects as the source, so both components share them afterwards.
		/// </summary>
		public static void TransferDots(EntityBase from, EntityBase to, ni.utils.str.Str str)
		{
			if (!ni.utils.str.Str.isNullOrEmpty(str))
			{
				DotRegistry source = from.GetComponent<DotRegistry>(TypeIndex);
				DotRegistry target = to.GetComponent<DotRegistry>(TypeIndex);
				ActionList<ni.game.spots.Dot> targetDots = target.dots;
				for (int i = targetDots.GetCount() - 1; i >= 0; i--)
				{
					if (targetDots.GetAt(i).myData == str)
					{
						targetDots.RemoveAt(i);
					}
				}
				ActionList<ni.game.spots.Dot> sourceDots = source.dots;
				for (int j = 0; j < sourceDots.GetCount(); j++)
				{
					ni.game.spots.Dot dot = sourceDots.GetAt(j);
					if (dot.myData == str)
					{
						targetDots.Add(dot);
					}
				}
			}
		}

		/// <summary>
		/// Looks the name up in the entity's serializer, not in the dots list. It returns null when
		/// the name is empty or the entity has no SerializerHolder or serializer.
		/// </summary>
		public static ni.game.spots.Dot FindFirstDotByName(EntityBase entity, ni.utils.str.Str name)
		{
			if (!ni.utils.str.Str.isNullOrEmpty(name))
			{
				SerializerHolder holder = entity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
				if (holder != null && holder.serializer != null)
				{
					return holder.serializer.getFirstDotByName(name);
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the same guards as FindFirstDotByName, and leaves result untouched when they fail.
		/// </summary>
		public static void LoadDotsByName(EntityBase entity, ni.utils.str.Str name, ActionList<ni.game.spots.Dot> result)
		{
			if (!ni.utils.str.Str.isNullOrEmpty(name))
			{
				SerializerHolder holder = entity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
				if (holder != null && holder.serializer != null)
				{
					holder.serializer.loadDotsByName(name, result);
				}
			}
		}

		public static void LoadDotsByName(EntityBase entity, ni.utils.str.Str name, System.Collections.Generic.List<ni.game.spots.Dot> result)
		{
			if (!ni.utils.str.Str.isNullOrEmpty(name))
			{
				SerializerHolder holder = entity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
				if (holder != null && holder.serializer != null)
				{
					holder.serializer.loadDotsByName(name, result);
				}
			}
		}

		public static bool HasDotByName(EntityBase entity, ni.utils.str.Str name)
		{
			ni.game.spots.Dot dot = FindFirstDotByName(entity, name);
			return dot != null;
		}

		/// <summary>
		/// Falls back in order: zero for a null entity or one without a transform, then the
		/// transform's position when no dot has the name, which includes the default null name.
		/// </summary>
		public static UnityEngine.Vector3 GetDotPosition(EntityBase entity, ni.utils.str.Str name = null)
		{
			if (entity == null)
			{
				return UnityEngine.Vector3.zero;
			}
			ni.game.spots.Dot dot = FindFirstDotByName(entity, name);
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			if (transform == null)
			{
				return UnityEngine.Vector3.zero;
			}
			if (dot != null)
			{
				return ComputeDotPosition(entity, dot, transform);
			}
			return transform.getPosition();
		}

		/// <summary>
		/// Scales the dot offset by the transform's two scale factors, then rotates it about (x,
		/// y) by getZAngle() degrees. For example, scale 2 with dot x = 1 gives offset (2, 0), and a 90°
		/// rotation turns that into (0, 2). z is moved 0.001 toward negative.
		/// </summary>
		public static UnityEngine.Vector3 ComputeDotPosition(EntityBase entity, ni.game.spots.Dot Dot, TransformComponent justACamera = null, bool useAbsoluteScale = false)
		{
			if (justACamera == null)
			{
				justACamera = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			}
			if (Dot != null)
			{
				float num = justACamera.getScaleX();
				float num2 = justACamera.getScaleY();
				// With useAbsoluteScale, a mirrored transform does not mirror the offset: scale -2
				// and dot x 1 give an offset of -2 normally and +2 with the flag.
				if (num < 0f && useAbsoluteScale)
				{
					num = 0f - num;
				}
				if (num2 < 0f && useAbsoluteScale)
				{
					num2 = 0f - num2;
				}

				UnityEngine.Vector3 vector = new UnityEngine.Vector3(justACamera.x + num * Dot.myPosition.x, justACamera.y + num2 * Dot.myPosition.y, justACamera.z + Dot.myPosition.z - 0.001f);
				// Converts degrees to radians; the rotation below turns only x and y and keeps the
				// z computed above.
				float num3 = justACamera.getZAngle() * ((float)System.Math.PI / 180f);
				float num4 = UnityEngine.Mathf.Cos(num3);
				float num5 = UnityEngine.Mathf.Sin(num3);
				float num6 = justACamera.x + (vector.x - justACamera.x) * num4 + (justACamera.y - vector.y) * num5;
				float num7 = justACamera.y + (vector.x - justACamera.x) * num5 + (vector.y - justACamera.y) * num4;
				return new UnityEngine.Vector3(num6, num7, vector.z);
			}
			// With no dot, the result is the transform's own position.
			return justACamera.getPosition();
		}

		/// <summary>
		/// Prefers the small selector and falls back to the big one, returning null when the entity
		/// has neither.
		/// </summary>
		public static ni.game.spots.Dot FindSelectorDot(EntityBase entity)
		{
			ni.game.spots.Dot dot = FindFirstDotByName(entity, ni.game.logic.SystemStrings.str_smallSelector);
			if (dot == null)
			{
				dot = FindFirstDotByName(entity, ni.game.logic.SystemStrings.str_bigSelector);
			}
			return dot;
		}

		public static void SaveDotsIndex()
		{
			ni.serialization.JsonSerializer jsonSerializer = new ni.serialization.JsonSerializer();
			ni.serialization.JsonSerializer.Array array = jsonSerializer.addArray("allDots");
			// Rebuilds the index from the folder contents, not from the in-memory tables. Every
			// .txt file in the dots folder or its subfolders gets the entry Config/dots/ plus its
			// name without extension, the same form LoadFromConfig reads back. A missing folder
			// writes an empty list.
			string path = "Assets/Resources/Common/Config/do_not_commit_me_dotsConfig.txt";
			string text = "Assets/Resources/Common/Config/dots/";
			if (System.IO.Directory.Exists(text))
			{
				string[] files = System.IO.Directory.GetFiles(text, "*.txt", System.IO.SearchOption.AllDirectories);
				foreach (string text2 in files)
				{
					ni.serialization.JsonSerializer jsonSerializer2 = array.addItem();
					jsonSerializer2.add("path", "Config/dots/" + System.IO.Path.GetFileNameWithoutExtension(text2));
				}
			}
			TextFile file = new TextFile(path);
			file.writeAllContent(jsonSerializer.serialize());
		}

		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(DotRegistry)).GetIndex();

		/// <summary>
		/// Holds local dots by id, apart from the global tables, so ForEachDot and the owner
		/// lookups never see them.
		/// </summary>
		private static LookupMap<long, ni.game.spots.Dot> localDots = new LookupMap<long, ni.game.spots.Dot>();

		/// <summary>
		/// Holds global dots by id; IsDotRegistered, IsDotMoved and GetRegisteredDot all read this
		/// table.
		/// </summary>
		private static readonly LookupMap<long, ni.game.spots.Dot> registeredDots = new LookupMap<long, ni.game.spots.Dot>();

		private static readonly LookupMap<ni.utils.str.Str, ActionList<ni.game.spots.Dot>> dotsByOwner = new LookupMap<ni.utils.str.Str, ActionList<ni.game.spots.Dot>>();

		/// <summary>
		/// Holds global dots in load and publish order, which is the order ForEachDot visits them.
		/// </summary>
		private static readonly ActionList<ni.game.spots.Dot> globalDots = new ActionList<ni.game.spots.Dot>(8);

		private static readonly System.Collections.Generic.List<ni.utils.str.Str> dotTypes = new System.Collections.Generic.List<ni.utils.str.Str>();

		private static readonly ni.utils.str.Str dotsConfigName = ni.utils.str.Str.create("Config/dotsConfig");

		private static readonly ni.utils.str.Str dotsIndexName = ni.utils.str.Str.create("Config/do_not_commit_me_dotsConfig");

		private static string dotsFolder = "Assets/Resources/Common/Config/dots/";
	}
}
