/*
 * Converts animation source files found under resource folders into animator text files named
 * "<name>MA.txt" beside each source, then writes an atlas index for each Animation folder.
 * importAnimation walks every top-level folder under the engine and application resource roots,
 * sends .lua, .tpsheet, .json and .aml files to their parsers, and then prepareMeshAnimatorTxt
 * collects an atlas path from each text file into meshAnimator.txt or engineMeshAnimator.txt. The
 * spline parsers share the static myNodesStack: a caller pushes a serializer before descending,
 * and the moving-part code reads its parent's offsets from the top. loadMappingRegistry fills a
 * public registry from a config file, and prepareOneFrameAnimators writes placeholder one-frame
 * JSON sheets for png files that have no other source.
 */
using Alignments;
using App.Cheats;
using App.Jobs;
using App.LevelEditor;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Path = System.IO.Path;

namespace ni.animation
{
	public static partial class AnimatorImporter
	{
		/// <summary>
		/// Markers in Lua sprite scripts. A line starting with BEGIN_SEQUENCE opens a sequence. A
		/// line starting with BEGIN_SEQUENCE_INFO closes it, and its frame rate follows FRAMES.
		/// </summary>
		private const string BEGIN_SEQUENCE = "texinfo = createTextureInfoEx('";
		private const string BEGIN_SEQUENCE_INFO = "addTextureInfoExNodes(texinfo";
		private const string FRAMES = "frames, ";

		/// <summary>
		/// Reads the number that follows key and ends at the nearer of the next comma or space; a
		/// delimiter that does not follow is not taken. The key must be present, or indKey becomes
		/// key.Length - 1. The result is divided by scale. For example, "dx=250," with scale 100
		/// gives 2.5.
		/// </summary>
		private static float getValueFromLua(string line, string key, float scale = 1f)
		{
			int indKey = line.IndexOf(key, StringComparison.Ordinal) + key.Length;
			int indEnd = line.IndexOf(",", indKey, StringComparison.Ordinal);
			int indEnd2 = line.IndexOf(" ", indKey, StringComparison.Ordinal);
			// The space is used when no comma follows or when the space comes first. If neither
			// delimiter follows, indEnd stays -1, so Substring gets a negative length and throws.
			if (indEnd < 0 || (indEnd2 >= 0 && indEnd > indEnd2))
			{
				indEnd = indEnd2;
			}
			string valueStr = line.Substring(indKey, indEnd-indKey);
			return NIMathUtils.ParseToFloat(valueStr) / scale;
		}

		/// <summary>
		/// Parses one sequence whose opening line is at index, adds a named entry with a frames
		/// array to sequences, and returns the index of the line after the one that ended it. Lines
		/// containing "u=" are frames. Their dx, dy, w and h are divided by 100, while u, v, cu and
		/// cv are kept as written. If the file ends before an info line, the entry has no fps and
		/// index + 1 is returned.
		/// </summary>
		private static int importMeshAnimatorSequenceFromLua(JsonSerializer.Array sequences, string[] lines, int index)
		{
			string line = lines[index].Trim();
			// Takes the text after the opening call prefix and drops the last two characters, the
			// closing quote and paren. For example, "texinfo = createTextureInfoEx('run')\r" after
			// Trim becomes "run".
			string sequenceName = line.Substring(BEGIN_SEQUENCE.Length, line.Length - BEGIN_SEQUENCE.Length - 2);
			JsonSerializer sequence = sequences.addItem();
			sequence.add("name", sequenceName);
			JsonSerializer.Array frames = sequence.addArray("frames");

			for (int i = index + 1; i < lines.Length; i++)
			{
				line = lines[i].Trim();
				if (line.StartsWith(BEGIN_SEQUENCE_INFO))
				{
					// The frame rate is the text between "frames, " and the first closing paren.
					// For example, "addTextureInfoExNodes(texinfo, frames, 24)" gives 24.
					int indKey = line.IndexOf(FRAMES, StringComparison.Ordinal) + FRAMES.Length;
					int indEnd = line.IndexOf(")", StringComparison.Ordinal);
					string valueStr = line.Substring(indKey, indEnd-indKey);
					int fps = NIMathUtils.ParseToInt(valueStr);
					sequence.add("fps", fps);
					return i + 1;
				}
				else if (line.Contains("u="))
				{
					JsonSerializer frame = frames.addItem();
					frame.add("px", getValueFromLua(line, "dx=", 100f));
					frame.add("py", getValueFromLua(line, "dy=", 100f));
					frame.add("w", getValueFromLua(line, "w=", 100f));
					frame.add("h", getValueFromLua(line, "h=", 100f));
					frame.add("u", getValueFromLua(line, "u="));
					frame.add("v", getValueFromLua(line, "v="));
					frame.add("cu", getValueFromLua(line, "cu="));
					frame.add("cv", getValueFromLua(line, "cv="));
				}
			}
			return index + 1;
		}

		/// <summary>
		/// Writes a single object named after the file, with category "object", holding every
		/// sequence found in the script. Any existing output is deleted before parsing starts.
		/// </summary>
		private static void importMeshAnimatorFromLua(string luaFile)
		{
			string dir = Path.GetDirectoryName(luaFile);
			string name = Path.GetFileNameWithoutExtension(luaFile);

			Str sName = Str.create(name);

			string outputFile = dir + "/" + sName.String + "MA.txt";
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}

			AnimatorSerializer aSerializer = new AnimatorSerializer(sName, AnimatorType.meshAnimator);

			AnimatorObjectSerializer originalSerializer = new AnimatorObjectSerializer(sName, "object", false);
			aSerializer.addObject(originalSerializer);

			TextFile worker = new TextFile(luaFile);
			string content = worker.readAllContent();
			// Splitting on '\n' leaves a '\r' on Windows line endings, which the Trim calls remove
			// before any prefix test.
			string[] lines = content.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith(BEGIN_SEQUENCE))
				{ // sequence
					// The sequence parser returns the next line to examine and the loop's own i++
					// follows this assignment, so one is taken off.
					i = importMeshAnimatorSequenceFromLua(originalSerializer.Sequences, lines, i) - 1;
				}
			}

			aSerializer.writeToFile(outputFile, false);
		}

		/// <summary>
		/// Converts a .tpsheet sheet into "&lt;name&gt;MA.txt". Frame lines contain "0;0;0;0".
		/// Their first space-separated token holds the sprite path followed by semicolon-separated
		/// rectangle fields, and the second token holds px;py. Each distinct sequence name gets one
		/// entry at a fixed 30 fps. Later frames with the same name are appended to it through
		/// sequencesMap.
		/// </summary>
		private static void importMeshAnimatorFromTPSheet(string tpSheetFile)
		{
			string dir = Path.GetDirectoryName(tpSheetFile);
			string name = Path.GetFileNameWithoutExtension(tpSheetFile);

			Str sName = Str.create(name);

			string outputFile = dir + "/" + sName.String + "MA.txt";
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}

			AnimatorSerializer aSerializer = new AnimatorSerializer(sName, AnimatorType.meshAnimator);

			AnimatorObjectSerializer originalSerializer = new AnimatorObjectSerializer(sName, "object", false);
			aSerializer.addObject(originalSerializer);

			TextFile worker = new TextFile(tpSheetFile, Encoding.ASCII);
			string content = worker.readAllContent();
			string[] lines = content.Split('\n');
			Dictionary<string, JsonSerializer.Array> sequencesMap = new Dictionary<string, JsonSerializer.Array>();
			float textureWidthF = 1f;
			float textureHeightF = 1f;
			// The texture size starts at 1 and is set by a ":size=" line. Frames read before that
			// line therefore get u, v, cu and cv in pixels, not fractions.
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				if (line.Contains("0;0;0;0"))
				{
					string[] frameLine = line.Split(' ');
					int lastSlashInd = frameLine[0].LastIndexOf("/", StringComparison.Ordinal);
					// The sequence name is the folder just above the sprite. For example,
					// "a/run/f01;64;0;128;64..." gives "run". With only one slash, the search
					// returns -1, the +1 makes it 0, and the first segment is used.
					int penultimateSlashInd = frameLine[0].Substring(0, lastSlashInd).LastIndexOf("/", StringComparison.Ordinal) + 1;
					string sequenceName = frameLine[0].Substring(penultimateSlashInd, lastSlashInd - penultimateSlashInd);
					JsonSerializer.Array frames;
					if (sequencesMap.ContainsKey(sequenceName))
					{
						frames = sequencesMap[sequenceName];
					}
					else
					{
						JsonSerializer sequence = originalSerializer.Sequences.addItem();
						sequence.add("name", sequenceName);
						sequence.add("fps", 30);
						frames = sequence.addArray("frames");
						sequencesMap[sequenceName] = frames;
					}

					string[] coords = frameLine[1].Split(';');
					string[] size = frameLine[0].Split(';');

					JsonSerializer frame = frames.addItem();
					frame.add("px", NIMathUtils.ParseToFloat(coords[0]));
					frame.add("py", NIMathUtils.ParseToFloat(coords[1]));
					// Example: with size 512x256 and rectangle x=64, y=0, w=128, h=64, the frame
					// gets w=1.28, h=0.64, u=0.125, v=0, cu=0.25 and cv=0.25.
					frame.add("w", NIMathUtils.ParseToFloat(size[3])/100f);
					frame.add("h", NIMathUtils.ParseToFloat(size[4])/100f);
					frame.add("u", NIMathUtils.ParseToFloat(size[1])/textureWidthF);
					frame.add("v", NIMathUtils.ParseToFloat(size[2])/textureHeightF);
					frame.add("cu", NIMathUtils.ParseToFloat(size[3])/textureWidthF);
					frame.add("cv", NIMathUtils.ParseToFloat(size[4])/textureHeightF);
				}
				else if (line.Contains(":size="))
				{
					// Cuts the first six characters, so this expects the line to start with
					// ":size=". For example, ":size=512x256" gives width 512 and height 256.
					string substr = line.Substring(":size=".Length);
					string[] sizeL = substr.Trim().Split('x');
					textureWidthF = NIMathUtils.ParseToFloat(sizeL[0]);
					textureHeightF = NIMathUtils.ParseToFloat(sizeL[1]);
				}
			}

			aSerializer.writeToFile(outputFile, false);
		}

		/// <summary>
		/// Returns the CompositeClass stored for objectName. On the first request it creates and
		/// stores an empty one, so later calls with the same name share it.
		/// </summary>
		private static CompositeClass registerPartForComposite(Dictionary<Str, CompositeClass> compositesMap, Str objectName)
		{
			CompositeClass cClass;
			compositesMap.TryGetValue(objectName, out cClass);
			if (cClass == null)
			{
				cClass = new CompositeClass();
				compositesMap.Add(objectName, cClass);
			}

			return cClass;
		}

		private static void log(string str, string message)
		{
		}

		/// <summary>
		/// For each mapping holder, loads the original composite into the editor and saves it under
		/// the holder's target name and category, then adds the result to aSerializer as another
		/// object. When a holder names a hide category, the original object's category is replaced,
		/// and with several such holders the last one wins.
		/// </summary>
		private static void mapObject(CompositeAnimationEditor editor, AnimatorSerializer aSerializer, List<AnimatorMappingDataHolder> animatorMappingDataHolders,
			AnimatorObjectSerializer originalSerializer)
		{
			for (int i = 0; i < animatorMappingDataHolders.Count; i++)
			{

				editor.LoadComposite(originalSerializer.Name);
				AnimatorObjectSerializer mtAnimator = editor.SaveComposite(
					animatorMappingDataHolders[i].myTargetName,
					animatorMappingDataHolders[i].myTargetCategory.String, false);

				if (!Str.isNullOrEmpty(animatorMappingDataHolders[i].myHideIntoCategory))
				{
					originalSerializer.Category = animatorMappingDataHolders[i].myHideIntoCategory.String;
				}
				aSerializer.addObject(mtAnimator);
			}
		}

		/// <summary>
		/// Carries the sequences array and base sequence name that copyCameraFlipped writes into.
		/// </summary>
		private class SequenceHelper
		{
			public readonly ActionList<AnimatorSequenceSerializer> sequencesData = new ActionList<AnimatorSequenceSerializer>(8);
			public string sequenceName;
			public JsonSerializer.Array sequences;
		}

		private static readonly Str str_sysSequenceName = Str.create("system_all");

		/// <summary>
		/// Appends a mirrored copy of the source camera's sequence named
		/// "&lt;sequenceName&gt;/&lt;destinationCameraID&gt;", keeping its fps. Nothing is added
		/// when cameras holds null at sourceCameraID. In every frame, px becomes w - px. The
		/// texture rectangle is reversed along one axis by moving its start to the far edge and
		/// negating its extent.
		/// </summary>
		private static void copyCameraFlipped(SequenceHelper sequenceHelper, ActionList<AnimatorSequenceSerializer> cameras, int sourceCameraID, int destinationCameraID)
		{
			if (cameras.GetAt(sourceCameraID) == null)
			{
				return;
			}
			JsonSerializer sequence = sequenceHelper.sequences.addItem();
			sequence.add("name", sequenceHelper.sequenceName + "/" + destinationCameraID);
			sequence.add("fps", cameras.GetAt(sourceCameraID).FPS);
			JsonSerializer.Array srcFrames = cameras.GetAt(sourceCameraID).Frames;
			JsonSerializer.Array frames = sequence.addArray("frames");

			for (int i = 0; i < srcFrames.size(); i++)
			{
				JsonSerializer animatorFrame = srcFrames.getItem(i);
				JsonSerializer frame = frames.addItem();
				float px = animatorFrame.getFloat("px", 0f);
				float w = animatorFrame.getFloat("w", 0f);
				float py = animatorFrame.getFloat("py", 0f);
				float h = animatorFrame.getFloat("h", 0f);
				
				frame.add("w", w);
				frame.add("h", h);
				// For frames with r equal to 1, v and cv are reversed instead of u and cu, and r
				// is carried over. For example, v=0.2 with cv=0.1 becomes v=0.3 with cv=-0.1.
				if (animatorFrame.getInt("r", 0) == 1)
				{
					frame.add("px", w - px);
					frame.add("py", py);
					frame.add("r", 1);
					frame.add("u", animatorFrame.getFloat("u", 0f));
					frame.add("v", animatorFrame.getFloat("v", 0f) + animatorFrame.getFloat("cv", 0f));
					frame.add("cu", animatorFrame.getFloat("cu", 0f));
					frame.add("cv", -animatorFrame.getFloat("cv", 0f));
				}
				else
				{
					// Example: w=1.28, px=0.3, u=0.5 and cu=0.25 become px=0.98, u=0.75 and
					// cu=-0.25.
					frame.add("px", w - px);
					frame.add("py", py);
					frame.add("u", animatorFrame.getFloat("u", 0f) + animatorFrame.getFloat("cu", 0f));
					frame.add("v", animatorFrame.getFloat("v", 0f));
					frame.add("cu", -animatorFrame.getFloat("cu", 0f));
					frame.add("cv", animatorFrame.getFloat("cv", 0f));
				}
			}
		}

		/// <summary>
		/// Returns the number in sequenceNamePart, or -1 if the parse throws. A literal "-1" gives
		/// the same result as text that is not a number.
		/// </summary>
		private static int parseCamera(string sequenceNamePart)
		{
			try
			{
				return NIMathUtils.ParseToInt(sequenceNamePart);
			}
			catch (Exception)
			{
				// ignored
			}

			return -1;
		}

#region MeshAnimator_NEW
		/// <summary>
		/// Reads a JSON sprite sheet and writes "&lt;name&gt;MA.txt" beside it. Only JSON with a
		/// top-level "meta" object goes to the TexturePacker importer. Otherwise the animator is
		/// still written, with nothing added to it here.
		/// </summary>
		private static void importMeshAnimatorFromJSONs(string jsonFile) {
			string dir = Path.GetDirectoryName(jsonFile);
			string name = Path.GetFileNameWithoutExtension(jsonFile);

			Str sName = Str.create(name);

			string outputFile = dir + "/" + sName.String + "MA.txt";
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}
			
			TextFile worker = new TextFile(jsonFile, Encoding.ASCII);
			string content = worker.readAllContent();
			JsonSerializer serializer = new JsonSerializer();
			serializer.unSerialize(content);

			AnimatorSerializer aSerializer = new AnimatorSerializer(sName, AnimatorType.meshAnimator);
			JsonSerializer meta = serializer.getObject("meta");
			if (meta != null) {
				importMeshAnimatorFromJSON_TexturePacker(serializer, aSerializer);
			}

			aSerializer.writeToFile(outputFile, false);
		}
		
		/// <summary>
		/// Reads one animator text file and appends its atlas path, relative to localePath, to
		/// atlasesArray as a "path" item.
		/// </summary>
		private static void processMeshAnimatorFile(string txtFile, string localePath, JsonSerializer.Array atlasesArray) 
		{
			JsonSerializer serializer = new JsonSerializer();
			
			TextFile worker = new TextFile(txtFile);
			string content = worker.readAllContent();
			serializer.unSerialize(content);

			string ver = serializer.getString("ver", string.Empty);
			string atlas = serializer.getString("atlas", string.Empty);

			// Returns early if ver, atlas or format reads back as null.
			if (atlas == null || ver == null || serializer.getString("format", string.Empty) == null) {
				return;
			}

			// An empty atlas is taken from the file name minus its last two characters. For
			// example, "heroMA.txt" gives "heroMA", which becomes "hero".
			if (string.IsNullOrEmpty(atlas)) {
				atlas = Path.GetFileNameWithoutExtension(txtFile);
				if (string.IsNullOrEmpty(atlas)) {
					return;
				}
				atlas = atlas.Substring(0, atlas.Length - 2);
			}

			string dir = Path.GetDirectoryName(txtFile);
			if (string.IsNullOrEmpty(dir)) {
				return;
			}

			// Backslashes are converted first so that the prefix matches. For example, localePath
			// "Assets/Resources/Common" with file
			// "Assets/Resources/Common/Animation/hero/heroMA.txt" gives "Animation/hero/hero".
			dir = dir.Replace("\\", "/").Replace(localePath + "/", string.Empty) + "/" + atlas;
			JsonSerializer p = atlasesArray.addItem();
			p.add("path", dir);
		}
		
		/// <summary>
		/// Adds a "points" array to serializer and fills it from each "pos" child. XML pixel
		/// positions become units of 100 pixels, with y flipped upward and made relative to the
		/// parent read from the top of myNodesStack. The caller must have pushed a serializer
		/// before calling, or get() has nothing to read.
		/// </summary>
		private static void importSplineAnimatorFromXMLsMovingPart(JsonSerializer serializer, XmlNode movingPart, Texture2D tex) {
			var frames = serializer.addArray("points");
			XmlNodeList childNodes = movingPart.ChildNodes;
			for (int i = 0; i < childNodes.Count; i++) {
				var node = childNodes.Item(i);
				if (node == null) {
					continue;
				}

				if (node.Name == "pos") {
					var attributes = node.Attributes;
					if (attributes == null) {
						continue;
					}
					
					var oparent = myNodesStack.get();
					float pw = oparent.getFloat("px");
					float ph = oparent.getFloat("h") - oparent.getFloat("py");
					float ox = oparent.getFloat("ox");
					float oy = oparent.getFloat("oy");
					var frame = frames.addItem();
					
					if (attributes["time"] != null && !string.IsNullOrEmpty(attributes["time"].Value))
					{
						frame.add("t", NIMathUtils.ParseToFloat(attributes["time"].Value));
					}

					if (attributes["x"] != null && !string.IsNullOrEmpty(attributes["x"].Value))
					{
						// Example: x=250 with parent px 1.0 and ox 0.5 gives 2.5 - 1.0 - 0.5 =
						// 1.0. A missing x is treated as 0.
						frame.add("x", NIMathUtils.ParseToFloat(attributes["x"].Value)/100f - pw - ox);
					}
					else {
						frame.add("x", - pw - ox);
					}
					
					if (attributes["y"] != null && !string.IsNullOrEmpty(attributes["y"].Value))
					{
						// y is negated and shifted by the parent's h - py plus oy. For example,
						// y=100 with h=0.64, py=0 and oy=0.2 gives -1 + 0.64 + 0.2 = -0.16.
						frame.add("y", - NIMathUtils.ParseToFloat(attributes["y"].Value)/100 + ph + oy);
					}
					else {
						frame.add("y", ph + oy);
					}
					
					if (attributes["angle"] != null && !string.IsNullOrEmpty(attributes["angle"].Value))
					{
						// The angle is read as radians, converted to degrees and negated to match
						// the flipped y axis.
						frame.add("r", -NIMathUtils.ParseToFloat(attributes["angle"].Value) * Mathf.Rad2Deg);
					}

					if (attributes["scaleX"] != null && !string.IsNullOrEmpty(attributes["scaleX"].Value))
					{
						frame.add("sX", NIMathUtils.ParseToFloat(attributes["scaleX"].Value));
					}
					
					if (attributes["scaleY"] != null && !string.IsNullOrEmpty(attributes["scaleY"].Value))
					{
						frame.add("sY", NIMathUtils.ParseToFloat(attributes["scaleY"].Value));
					}

					if (attributes["alpha"] != null && !string.IsNullOrEmpty(attributes["alpha"].Value))
					{
						frame.add("a", NIMathUtils.ParseToFloat(attributes["alpha"].Value));
					}
				}
				else if (node.Name == "movingPart") {
					// A nested moving part pushes this serializer, reprocesses the current
					// movingPart element through the animation parser, and pops again so the
					// parent seen by later siblings is restored.
					myNodesStack.Push(serializer);
					importSplineAnimatorFromXMLsAnimation(serializer, movingPart, tex);
					myNodesStack.Pop();
				}
			}
		}

		/// <summary>
		/// Shared by all spline import calls. Every push in the shown code is paired with a pop
		/// around a nested call, so the top always belongs to the enclosing level.
		/// </summary>
		private static readonly NodeStack<JsonSerializer> myNodesStack = new NodeStack<JsonSerializer>(uint.MaxValue);
		
		/// <summary>
		/// Adds an "images" array to jsonAnimation with one item per movingPart child, then fills
		/// each item's points. The "texture" attribute is "x:y:w:h:cx:cy" in pixels of tex. Sizes
		/// and offsets are stored divided by 100, and the rectangle becomes UVs with v counted from
		/// the bottom of the texture.
		/// </summary>
		private static void importSplineAnimatorFromXMLsAnimation(JsonSerializer jsonAnimation, XmlNode animation, Texture2D tex) {
			var images = jsonAnimation.addArray("images");
			XmlNodeList childNodes = animation.ChildNodes;
			for (int i = 0; i < childNodes.Count; i++) {
				var node = childNodes.Item(i);
				if (node == null) {
					continue;
				}

				if (node.Name == "movingPart") {
					var attributes = node.Attributes;
					if (attributes == null) {
						continue;
					}
					
					var image = images.addItem();
					
					float texX = 0f;
					float texY = 0f;
					float texW = 0f;
					float texH = 0f;
					float cx = 0f;
					float cy = 0f;
					
					if (attributes["texture"] != null) {
						// The attribute must have at least six colon-separated fields, or the
						// indexing throws. Without the attribute, every value stays 0 and v comes
						// out as 1.
						var rect = attributes["texture"].Value.Split(':');
						texX = NIMathUtils.ParseToFloat(rect[0]);
						texY = NIMathUtils.ParseToFloat(rect[1]);
						texW = NIMathUtils.ParseToFloat(rect[2]);
						texH = NIMathUtils.ParseToFloat(rect[3]);
						cx = NIMathUtils.ParseToFloat(rect[4]);
						cy = NIMathUtils.ParseToFloat(rect[5]);
					}
					
					image.add("ox", cx/100f);
					image.add("oy", cy/100f);

					if (attributes["name"] != null && !string.IsNullOrEmpty(attributes["name"].Value))
					{
						image.add("name", attributes["name"].Value);
					}
					
					if (attributes["moving_type"] != null && !string.IsNullOrEmpty(attributes["moving_type"].Value))
					{
						image.add("type", attributes["moving_type"].Value);
					}
					
					if (attributes["order"] != null && !string.IsNullOrEmpty(attributes["order"].Value))
					{
						image.add("order", NIMathUtils.ParseToInt(attributes["order"].Value));
					}
					
					if (attributes["centerX"] != null && !string.IsNullOrEmpty(attributes["centerX"].Value))
					{
						image.add("px", NIMathUtils.ParseToFloat(attributes["centerX"].Value)/100f - cx/100f);
					}
					else
					{
						image.add("px", -cx/100f);
					}
					
					if (attributes["centerY"] != null && !string.IsNullOrEmpty(attributes["centerY"].Value))
					{
						// Example: texH=64, centerY=32 and cy=20 give 0.64 - 0.32 + 0.2 = 0.52.
						// Likewise, centerX=64 with cx=10 gives px 0.54.
						image.add("py", texH/100f - NIMathUtils.ParseToFloat(attributes["centerY"].Value)/100f + cy/100f);
					}
					else
					{
						image.add("py", texH/100f + cy/100f);
					}
					
					image.add("w", texW/100f);
					image.add("h", texH/100f);
					
					// Example: in a 512x512 texture, rectangle 0:0:128:64 gives u=0,
					// v=(512-64-0)/512=0.875, cu=0.25 and cv=0.125.
					float u = texX/tex.width;
					float v = (tex.height - texH - texY)/tex.height;
					float cu = texW/tex.width;
					float cv = texH/tex.height;

					image.add("u", u);
					image.add("v", v);
					image.add("cu", cu);
					image.add("cv", cv);

					importSplineAnimatorFromXMLsMovingPart(image, node, tex);
				}
			}
		}

		/// <summary>
		/// Converts an .aml XML animation into a spline animator "&lt;name&gt;MA.txt". The texture
		/// found under the same relative folder and name supplies the pixel size for UVs, and
		/// GetResourceOrFail is used to load it. Each "Animation" child of the first "root" element
		/// becomes one entry.
		/// </summary>
		private static void importSplineAnimatorFromXMLs(string localePath, string xmlFile) {
			string dir = Path.GetDirectoryName(xmlFile);
			string name = Path.GetFileNameWithoutExtension(xmlFile);

			if (dir == null)
			{
				return;
			}

			Str splineName = Str.create(name);

			string outputFile = dir + "/" + splineName.String + "MA.txt";
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}
			string ddir = dir.Replace(localePath + "/", string.Empty);
			Texture2D tex = GameContext.ProfileStore.GetResourceOrFail<Texture2D>(Str.create(ddir + "/" + splineName.String)).Asset();
		
			
			TextFile worker = new TextFile(xmlFile, Encoding.ASCII);
			string content = worker.readAllContent();
			XmlDocument root = new XmlDocument();
			// With XmlResolver set to null, the parser does not fetch external resources such as
			// DTDs that the document references.
			root.XmlResolver = null;
			root.LoadXml(content);
			XmlNodeList mechs = root.GetElementsByTagName("root");
			// With no root element the method returns after any old output was deleted, so no file
			// is written.
			if (mechs.Count == 0) {
				return;
			}

			AnimatorSerializer aSerializer = new AnimatorSerializer(splineName, AnimatorType.splineAnimator);

			{
				var node = mechs.Item(0);
				if (node != null) {
					var animations = aSerializer.Animations;
					XmlNodeList childNodes = node.ChildNodes;
					for (int i = 0; i < childNodes.Count; i++) {
						var anNode = childNodes.Item(i);
						if (anNode == null) {
							continue;
						}
						
						if (anNode.Name == "Animation") {
							var attributes = anNode.Attributes;
							if (attributes == null) {
								continue;
							}

							var sequence = animations.addItem();

							// id and time are required. A missing one makes the attribute indexer
							// return null, and reading Value throws.
							sequence.add("name", attributes["id"].Value);
							sequence.add("t", NIMathUtils.ParseToFloat(attributes["time"].Value));
							if (attributes["pivotX"] != null && !string.IsNullOrEmpty(attributes["pivotX"].Value)) {
								sequence.add("px", NIMathUtils.ParseToFloat(attributes["pivotX"].Value)/100f);
							}

							if (attributes["pivotY"] != null && !string.IsNullOrEmpty(attributes["pivotY"].Value)) {
								sequence.add("py", -NIMathUtils.ParseToFloat(attributes["pivotY"].Value)/100f);
							}
							
							// The sequence is pushed before its images are parsed, so the first
							// level of moving parts reads its px, py and other offsets from this
							// entry.
							myNodesStack.Push(sequence);
							importSplineAnimatorFromXMLsAnimation(sequence, anNode, tex);
							myNodesStack.Pop();
						}
					}

					aSerializer.writeToFile(outputFile, false);
				}
			}
		}

		/// <summary>
		/// Wraps one processMeshAnimatorFile call so it can run later. Because f arrives as a
		/// parameter, each callback keeps its own path.
		/// </summary>
		private static Callback createDelegate(string f, string localePath, JsonSerializer.Array atlasesArray) {
			return new Callback(() => {
				processMeshAnimatorFile(f, localePath, atlasesArray);
			});
		}
        
		private static readonly Str strConfigMeshAnimatorMapping = Str.create("Config/meshAnimatorMapping");
		/// <summary>
		/// Maps a source animator name to every mapping entry loaded for it. loadMappingRegistry
		/// only appends, so loading twice duplicates entries.
		/// </summary>
		public static readonly Dictionary<Str, List<AnimatorMappingDataHolder>> MAPPING_REGISTRY = new Dictionary<Str, List<AnimatorMappingDataHolder>>();

		/// <summary>
		/// Builds the atlas index for one Animation folder from every .txt file below it and writes
		/// it to engineMeshAnimator.txt when global is set, or meshAnimator.txt otherwise.
		/// </summary>
		private static void prepareMeshAnimatorTxt(string path, string localePath, bool @global) {
			JsonSerializer outSerializer = new JsonSerializer();
			JsonSerializer.Array atlasesArray = outSerializer.addArray("atlases");
			List<Callback> history = new List<Callback>();
			foreach(string txtFile in Directory.GetFiles(path, "*.txt", SearchOption.AllDirectories))
			{
				// Skips the index files by case-sensitive substring match anywhere in the path.
				// Both names are needed because the engine name contains "MeshAnimator" with a
				// capital M.
				if (txtFile.Contains("meshAnimator.txt") || txtFile.Contains("engineMeshAnimator.txt")) {
					continue;
				}

				string target = txtFile.Replace("\\", "/");
				// Files under the custom animation folder are deferred, so their atlas entries
				// come after all others in the array.
				if (target.StartsWith("Assets/Resources/Common/Animation/custom")) {
					history.Add(createDelegate(target, localePath, atlasesArray));
					continue;
				}
				
				processMeshAnimatorFile(target, localePath, atlasesArray);
			}

			for (int i = 0; i < history.Count; i++) {
				history[i].Invoke();
			}

			string outputFile = path + (@global ? "/engineMeshAnimator.txt" : "/meshAnimator.txt");
			if (File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}

			TextFile worker = new TextFile(outputFile);
			worker.writeAllContent(outSerializer.serialize());
		}

		/// <summary>
		/// When processSources is false, conversion is skipped and only the index is rebuilt from
		/// existing text files. Conversion runs first so that newly written "MA.txt" files are
		/// indexed. Extensions are matched as written, so ".LUA" is not picked up.
		/// </summary>
		private static void importAnimation(string localePath, bool @global, bool processSources = true) {
			string animationPath = localePath + "/Animation";
			if (!Directory.Exists(animationPath))
			{
				return;
			}
			
			if (processSources) {
				foreach(string txtFile in Directory.GetFiles(animationPath, "*.*", SearchOption.AllDirectories)) {
					if (txtFile.EndsWith(".lua")) {
						importMeshAnimatorFromLua(txtFile);
						continue;
					}
					
					if (txtFile.EndsWith(".tpsheet")) {
						importMeshAnimatorFromTPSheet(txtFile);
						continue;
					}
					
					if (txtFile.EndsWith(".json")) {
						importMeshAnimatorFromJSONs(txtFile);
						continue;
					}

					if (txtFile.EndsWith(".aml")) {
						importSplineAnimatorFromXMLs(localePath, txtFile);
						continue;
					}
				}
			}

			prepareMeshAnimatorTxt(animationPath, localePath, @global);
		}

		/// <summary>
		/// Treats each top-level folder of Assets/Engine/Resources as a locale path and writes
		/// engineMeshAnimator.txt indexes there.
		/// </summary>
		public static void importEngineAnimation(bool processSources = true) {
			var dirs = Directory.GetDirectories("Assets/Engine/Resources", "*.*", SearchOption.TopDirectoryOnly);
			for (int j = 0; j < dirs.Length; j++) {
				string localePath = dirs[j].Replace("\\", "/");
				importAnimation(localePath, true, processSources);
			}
		}
		
		public static void importApplicationAnimation(bool processSources = true) {
			var dirs = Directory.GetDirectories("Assets/Resources", "*.*", SearchOption.TopDirectoryOnly);
			for (int j = 0; j < dirs.Length; j++) {
				string localePath = dirs[j].Replace("\\", "/");
				importAnimation(localePath, false, processSources);
			}
		}
		
		/// <summary>
		/// Engine folders are processed before application folders.
		/// </summary>
		public static void importAnimation(bool processSources = true) {
			importEngineAnimation(processSources);
			importApplicationAnimation(processSources);
		}

		/// <summary>
		/// Reads Config/meshAnimatorMapping and appends one AnimatorMappingDataHolder per
		/// "animatorMapping" item under its name. A missing file leaves the registry unchanged. An
		/// item without "sequences" gets a null sequence map.
		/// </summary>
		public static void loadMappingRegistry() {
			JsonSerializer serializer = JsonSerializer.createFromTextFile(strConfigMeshAnimatorMapping, false);
			if (serializer == null) {
				return;
			}

			JsonSerializer.Array children = serializer.getArray("animatorMapping");
			for (int i = 0; i < children.size(); ++i) {
				Str name = children.getItem(i).getStr("name");
				Str targetName = children.getItem(i).getStr("targetName");
				Str targetCategory = children.getItem(i).getStr("targetCategory");
				Str hideIntoCategory = children.getItem(i).getStr("hideIntoCategory");
				JsonSerializer.Array sequences = children.getItem(i).getArray("sequences");
				LookupMap<Str, Str> seqMap = null;
				if (sequences != null) {
					seqMap = new LookupMap<Str, Str>();
					for (int k = 0; k < sequences.size(); k++) {
						seqMap.Put(sequences.getItem(k).getStr("name"), sequences.getItem(k).getStr("targetName"));
					}
				}
				if (!MAPPING_REGISTRY.ContainsKey(name)) {
					MAPPING_REGISTRY.Add(name, new List<AnimatorMappingDataHolder>());
				}

				MAPPING_REGISTRY[name].Add(new AnimatorMappingDataHolder(name,
						targetName, targetCategory, hideIntoCategory, seqMap)
					);
			}
		}
        
		/// <summary>
		/// Runs only over top-level folders of Assets/Resources, not the engine resources.
		/// </summary>
		public static void prepareOneFrameAnimators() {
			var dirs = Directory.GetDirectories("Assets/Resources", "*.*", SearchOption.TopDirectoryOnly);
			for (int j = 0; j < dirs.Length; j++) {
				string localePath = dirs[j].Replace("\\", "/");
				prepareOneFrameAnimators(localePath);
			}
		}
		
		/// <summary>
		/// For each png under the Animation folder that has no .aml sibling, writes a JSON sheet
		/// with one frame covering the whole image. A JSON file that already exists is regenerated
		/// only if it has "tempJson" set. Generated files set that flag so a later run rebuilds
		/// them, while JSON without the flag is kept.
		/// </summary>
		private static void prepareOneFrameAnimators(string localePath) {
			string path = localePath + "/Animation";
			if (!Directory.Exists(path)) {
				return;
			}

			foreach (string file in Directory.GetFiles(path, "*.png", SearchOption.AllDirectories)) {
				string dir = file.Replace("\\", "/");
				string d = PathUtil.GetDirectoryName(dir);
				Str name = Str.create(PathUtil.GetFileNameWithoutExtension(dir));

				string xmlFile = d + "/" + name + ".aml";
				if (File.Exists(xmlFile)) {
					continue;
				}
				
				string jsonFile = d + "/" + name + ".json";
				
				bool prepare = !File.Exists(jsonFile);
				if (!prepare) {
					TextFile worker = new TextFile(jsonFile, Encoding.ASCII);
					string content = worker.readAllContent();
					JsonSerializer serializer = new JsonSerializer();
					serializer.unSerialize(content);

					prepare = serializer.getBool("tempJson");

					if (prepare) {
						File.Delete(jsonFile);
					}
				}
				
				if (prepare) {
					// The texture key is the folder without the resource folder's prefix.
					Str txtPath = Str.create(d.Replace(localePath + "/", string.Empty) + "/" + name);
					ResourceHandle<Texture2D> tex = GameContext.ProfileStore.GetResourceOrFail<Texture2D>(txtPath);
					// A missing texture is logged and that png is skipped, leaving no JSON when an
					// old temporary one was just deleted.
					if (tex == null) {
						Debug.LogError("cannot load texture: " + txtPath);
						continue;
					}
				
					JsonSerializer serializer = new JsonSerializer();

					TextFile worker = new TextFile(jsonFile, Encoding.ASCII);
					
					serializer.add("tempJson", true);
					JsonSerializer.Array frames = serializer.addArray("frames");

					JsonSerializer image = frames.addItem();
					string[] paths = d.Split('/');
					string filename = paths[paths.Length - 1];
					// The frame name is "<folder>/<name>". A name without an underscore gets
					// "_idle0" appended, so "hero" in folder "chars" gives "chars/hero_idle0".
					if (name.String.Contains("_")) {
						image.add("filename", filename + "/" + name);
					}
					else {
						image.add("filename", filename + "/" + name + "_idle0");
					}

					int w = tex.Asset().width;
					int h = tex.Asset().height;
					
					JsonSerializer frame = image.addObject("frame");
					frame.add("x", 0);
					frame.add("y", 0);
					frame.add("w", w);
					frame.add("h", h);
					image.add("rotated", false);

					JsonSerializer spriteSize = image.addObject("spriteSourceSize");
					spriteSize.add("x", 0);
					spriteSize.add("y", 0);
					spriteSize.add("w", w);
					spriteSize.add("h", h);
					
					JsonSerializer sour = image.addObject("sourceSize");
					sour.add("w", w);
					sour.add("h", h);

					JsonSerializer pivot = image.addObject("pivot");
					pivot.add("x", .5f);
					pivot.add("y", .5f);
					
					JsonSerializer meta = serializer.addObject("meta");
					meta.add("image", name + ".png");

					JsonSerializer meta_size = meta.addObject("size");
					meta_size.add("w", w);
					meta_size.add("h", h);
					
					worker.writeAllContent(serializer.serialize());
				}
			}
		}
#endregion

        /// <summary>
        /// One named part of a composite, with the sequence names it appears in. Its z, type and
        /// alignment are fixed when the part is first added.
        /// </summary>
        private class CompositePart
        {
            public CompositePart(Str name) {
                this.name = name;
            }
            
            public bool hasSequence(string sequenceName) {
                for (int i = 0; i < sequences.Count; i++) {
                    Str seq = sequences[i];
                    if (sequenceName == seq.String) {
                        return true;
                    }
                }

                return false;
            }
            
            public readonly Str name;
            public readonly List<Str> sequences = new List<Str>();
            public float z = 0f;
            public PartTypeEnum partType;
            public int alignment = 0;
        }

		private class CompositeClass {
            /// <summary>
            /// Finds the part by name using Str's ==, keeping the last match, or creates it with
            /// the given type, z and alignment. For an existing part these arguments are ignored.
            /// The sequence name is added only if the part does not already list it.
            /// </summary>
            public void addPart(Str partName, Str sequenceName, PartTypeEnum partType, float z, int alignment = 0) {
                CompositePart selected = null;
                for (int i = 0; i < myParts.Count; i++) {
                    if (myParts[i].name == partName) {
                        selected = myParts[i];
                    }
                }

                if (selected == null) {
                    selected = new CompositePart(partName);
                    selected.partType = partType;
                    selected.z = z;
                    selected.alignment = alignment;
                    
                    myParts.Add(selected);
                }

                if (selected.sequences.IndexOf(sequenceName) == -1) {
                    selected.sequences.Add(sequenceName);
                }
            }

            public readonly List<CompositePart> myParts = new List<CompositePart>(); 
        }
	}
}
