using System;
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;

namespace ni.animation
{
	public static partial class AnimatorImporter
	{
		/// <summary>
		/// Converts a texture-packer atlas ("frames" and "meta") into animator definitions. A
		/// frame's file name, without extension and folders, is "object_sequence", optionally
		/// followed by "/number" for the frame; a name without "_" is the object's "idle0". Frames
		/// keep their order, every sequence plays at 30 fps, and 100 pixels make one unit.
		/// </summary>
		private static void importMeshAnimatorFromJSON_TexturePacker(JsonSerializer serializer, AnimatorSerializer aSerializer)
		{
			JsonSerializer atlasSize = serializer.getObject("meta").getObject("size");
			float atlasWidth = atlasSize.getFloat("w", 1f);
			float atlasHeight = atlasSize.getFloat("h", 1f);

			Dictionary<string, AnimatorObjectSerializer> objects = new Dictionary<string, AnimatorObjectSerializer>();
			Dictionary<string, AnimatorSequenceSerializer> sequences = new Dictionary<string, AnimatorSequenceSerializer>();

			JsonSerializer.Array frames = serializer.getArray("frames");
			for (int i = 0; frames != null && i < frames.size(); i++)
			{
				JsonSerializer image = frames.getItem(i);

				string objectName;
				string sequenceName;
				parseFrameName(image.getString("filename"), out objectName, out sequenceName);

				AnimatorObjectSerializer animator;
				if (!objects.TryGetValue(objectName, out animator))
				{
					animator = new AnimatorObjectSerializer(Str.create(objectName), "object", false);
					aSerializer.addObject(animator);
					objects.Add(objectName, animator);
				}

				string sequenceKey = objectName + "\n" + sequenceName;
				AnimatorSequenceSerializer sequence;
				if (!sequences.TryGetValue(sequenceKey, out sequence))
				{
					sequence = new AnimatorSequenceSerializer(sequenceName, 30);
					animator.addSequence(sequence);
					sequences.Add(sequenceKey, sequence);
				}

				sequence.addFrame(readTexturePackerFrame(image, atlasWidth, atlasHeight));
			}
		}

		private static void parseFrameName(string fileName, out string objectName, out string sequenceName)
		{
			int extension = fileName.LastIndexOf(".", StringComparison.Ordinal);
			if (extension > fileName.LastIndexOf("/", StringComparison.Ordinal))
			{
				fileName = fileName.Substring(0, extension);
			}

			string[] path = fileName.Split('/');
			string name = path[path.Length - 1];
			int frameNumber;
			if (path.Length > 1 && int.TryParse(name, out frameNumber))
			{
				name = path[path.Length - 2];
			}

			int delimiter = name.LastIndexOf("_", StringComparison.Ordinal);
			if (delimiter <= 0)
			{
				objectName = name;
				sequenceName = "idle0";
				return;
			}
			objectName = name.Substring(0, delimiter);
			sequenceName = name.Substring(delimiter + 1);
		}

		/// <summary>
		/// The quad covers the trimmed sprite; its pivot is the packer's pivot (fractions of the
		/// untrimmed size, y down) measured from the trimmed sprite's bottom-left corner. A rotated
		/// sprite takes a h x w rectangle of the atlas.
		/// </summary>
		private static AnimatorFrameSerializer readTexturePackerFrame(JsonSerializer image, float atlasWidth, float atlasHeight)
		{
			JsonSerializer frame = image.getObject("frame");
			JsonSerializer trimmed = image.getObject("spriteSourceSize");
			JsonSerializer source = image.getObject("sourceSize");
			JsonSerializer pivot = image.getObject("pivot");
			bool rotated = image.getBool("rotated");

			float width = frame.getFloat("w");
			float height = frame.getFloat("h");
			float sourceWidth = source != null ? source.getFloat("w", width) : width;
			float sourceHeight = source != null ? source.getFloat("h", height) : height;
			float trimX = trimmed != null ? trimmed.getFloat("x") : 0f;
			float trimY = trimmed != null ? trimmed.getFloat("y") : 0f;
			float pivotX = pivot != null ? pivot.getFloat("x", 0.5f) : 0.5f;
			float pivotY = pivot != null ? pivot.getFloat("y", 0.5f) : 0.5f;

			float regionWidth = rotated ? height : width;
			float regionHeight = rotated ? width : height;

			AnimatorFrameSerializer result = new AnimatorFrameSerializer();
			result.W = width / 100f;
			result.H = height / 100f;
			result.PX = (pivotX * sourceWidth - trimX) / 100f;
			result.PY = ((1f - pivotY) * sourceHeight - (sourceHeight - trimY - height)) / 100f;
			result.U = frame.getFloat("x") / atlasWidth;
			result.V = (atlasHeight - frame.getFloat("y") - regionHeight) / atlasHeight;
			result.CU = regionWidth / atlasWidth;
			result.CV = regionHeight / atlasHeight;
			result.R = rotated;
			return result;
		}
	}
}
