/*
 * Builds a sliced back of size_x by size_y quads into one mesh that its MeshFilter and
 * MeshCollider share, and reads and writes its parts as JSON. buildMesh turns the offset and part
 * arrays into vertices and UVs, then reports the summed size as control width and height. When a
 * layout changes the width or height calc var, the listeners stretch the middle part to the new
 * total and rebuild. myIsUpdatingSize keeps buildMesh's own report from feeding back into them.
 */
using System;
using System.Globalization;
using App.Editor.Events;
using App.Jobs;
using ni.animation;
using ni.game.based;
using ni.serialization;
using ni.utils.calc;
using ni.utils.material;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// A sliced back (size_x columns by size_y rows) drawn as one mesh. myWidths and myHeights
	/// hold the start offset at [0] and the part sizes at [1..size]; myUVX and myUVY hold the
	/// size + 1 texture edges, counted from the top left. The mesh hangs right and down from the
	/// object's position. When a layout sets its size, the middle part stretches. A mesh collider
	/// covers the mesh; whoever wants its events registers it.
	/// </summary>
	public class Multiline : DisplayObject
	{
		public int size_x = 1;
		public int size_y = 1;
		/// <summary>
		/// The defaults make one part of size 1 with no offset, mapped onto the whole texture.
		/// </summary>
		public float[] myWidths = { 0f, 1f };
		public float[] myHeights = { 0f, 1f };
		public float[] myUVX = { 0f, 1f };
		public float[] myUVY = { 0f, 1f };

		private Str myTexture = Str.Empty;
		private Mesh myMesh;
		private MeshRenderer myMeshRenderer;
		/// <summary>
		/// True only while buildMesh writes its own size, so the size listeners do not stretch in
		/// reply.
		/// </summary>
		private bool myIsUpdatingSize;

		protected override void onBaseObjectConstructed(Entity thisEntity)
		{
			base.onBaseObjectConstructed(thisEntity);
			myMesh = new Mesh();
			myMesh.name = "Multiline";
			addComponent<MeshFilter>().sharedMesh = myMesh;
			myCollider = addComponent<MeshCollider>();
			myCollider.sharedMesh = myMesh;
			myMeshRenderer = addComponent<MeshRenderer>();
			myMeshRenderer.sharedMaterial = MaterialUtils.allocMaterialHSBA("Multiline");
			rendererHolder = new RendererHolder(myMeshRenderer, TransformDataComponent, delegate { }, () => true);
			thisEntity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex).renderer = rendererHolder;
			getWidthCalcVar().addValueListener(onWidthChanged);
			getHeightCalcVar().addValueListener(onHeightChanged);
		}

		public void setTexture(Str texturePath)
		{
			myTexture = texturePath;
			// An empty path leaves the material's current texture in place; only myTexture, which
			// serialize writes, changes.
			if (!Str.isNullOrEmpty(texturePath))
			{
				myMeshRenderer.sharedMaterial.mainTexture = GameContext.ProfileStore.LoadCommonResource<Texture>(texturePath).Asset();
			}
		}

		public int getPartWidthCount()
		{
			return size_x;
		}

		public int getPartHeightCount()
		{
			return size_y;
		}

		/// <summary>
		/// Parts are counted from 1; takes effect on applyModifications.
		/// </summary>
		public void setPartWidth(int index, float width)
		{
			myWidths[index] = width;
		}

		public void setPartHeight(int index, float height)
		{
			myHeights[index] = height;
		}

		public override float getWindowWidth()
		{
			// The offset at [0] is left out, e.g. widths {4, 10, 20, 10} give 40.
			return sum(myWidths) - myWidths[0];
		}

		public override float getWindowHeight()
		{
			return sum(myHeights) - myHeights[0];
		}

		/// <summary>
		/// Rebuilds the mesh from the parts and publishes the new size to layouts.
		/// </summary>
		public void buildMesh()
		{
			// Four vertices and six triangle indices per part: 3 by 3 parts give 36 vertices and
			// 54 indices.
			int vertexCount = 4 * size_x * size_y;
			Vector3[] vertices = new Vector3[vertexCount];
			Vector2[] uv = new Vector2[vertexCount];
			int[] triangles = new int[6 * size_x * size_y];
			int v = 0;
			int t = 0;
			// Rows go down from the object's position, starting at minus the offset; each row's
			// bottom is its top minus its height.
			float top = -myHeights[0];
			for (int row = 1; row <= size_y; row++)
			{
				float bottom = top - myHeights[row];
				float left = myWidths[0];
				for (int column = 1; column <= size_x; column++)
				{
					float right = left + myWidths[column];
					vertices[v] = new Vector3(left, top, 0f);
					vertices[v + 1] = new Vector3(right, top, 0f);
					vertices[v + 2] = new Vector3(left, bottom, 0f);
					vertices[v + 3] = new Vector3(right, bottom, 0f);
					// Texture v counts from the bottom while the edges count from the top, hence 1
					// minus the edge: an edge of 0.25 becomes v 0.75.
					uv[v] = new Vector2(myUVX[column - 1], 1f - myUVY[row - 1]);
					uv[v + 1] = new Vector2(myUVX[column], 1f - myUVY[row - 1]);
					uv[v + 2] = new Vector2(myUVX[column - 1], 1f - myUVY[row]);
					uv[v + 3] = new Vector2(myUVX[column], 1f - myUVY[row]);
					triangles[t++] = v;
					triangles[t++] = v + 1;
					triangles[t++] = v + 2;
					triangles[t++] = v + 2;
					triangles[t++] = v + 1;
					triangles[t++] = v + 3;
					v += 4;
					left = right;
				}
				top = bottom;
			}
			// Clearing first drops the old triangles, so shrinking the vertex array cannot leave
			// indices past its end.
			myMesh.Clear();
			myMesh.vertices = vertices;
			myMesh.uv = uv;
			myMesh.triangles = triangles;
			myMesh.RecalculateBounds();

			myIsUpdatingSize = true;
			setControlWidth(getWindowWidth());
			setControlHeight(getWindowHeight());
			myIsUpdatingSize = false;
		}

		protected override void onApplyModifications()
		{
			buildMesh();
		}

		public override Bounds calculateFrameAABB()
		{
			Bounds bounds = new Bounds();
			bounds.min = new Vector3(myWidths[0], -getWindowHeight() - myHeights[0], 0f);
			bounds.max = new Vector3(myWidths[0] + getWindowWidth(), -myHeights[0], 0f);
			return bounds;
		}

		private void onWidthChanged(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
		{
			if (!myIsUpdatingSize)
			{
				stretch(myWidths, size_x, Convert.ToSingle(newValue));
				buildMesh();
			}
		}

		private void onHeightChanged(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
		{
			if (!myIsUpdatingSize)
			{
				stretch(myHeights, size_y, Convert.ToSingle(newValue));
				buildMesh();
			}
		}

		/// <summary>
		/// The middle part takes whatever the other parts leave of the total, never below 0.
		/// </summary>
		private static void stretch(float[] parts, int count, float total)
		{
			// For 3 parts the middle is 2, for 4 parts it is 3 (the later middle), and for 1 part
			// it is the only one.
			int middle = count / 2 + 1;
			float others = sum(parts) - parts[0] - parts[middle];
			// Widths {0, 10, 50, 10} with a total of 100: the others are 20, so the middle becomes
			// 80. A total of 15 gives 0, and the back stays 20 wide.
			parts[middle] = Mathf.Max(0f, total - others);
		}

		private static float sum(float[] values)
		{
			float result = 0f;
			for (int i = 0; i < values.Length; i++)
			{
				result += values[i];
			}
			return result;
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			serializeTransformData(serializer);
			serializer.add("texture", myTexture);
			serializer.add("size_x", size_x);
			serializer.add("size_y", size_y);
			serializer.add("widths", join(myWidths));
			serializer.add("heights", join(myHeights));
			serializer.add("uvx", join(myUVX));
			serializer.add("uvy", join(myUVY));
		}

		/// <summary>
		/// The arrays are written as numbers separated by ';', e.g. "widths": "0;1.28;0;1.28".
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// Passing false keeps the base from calling onCreated before the parts are read; it
			// runs here at the end instead.
			base._unSerializeImpl(serializer, false);
			unSerializeTransformData(serializer);
			size_x = serializer.getInt("size_x", size_x);
			size_y = serializer.getInt("size_y", size_y);
			// A missing key keeps the current array; buildMesh reads entries 0..size, so each list
			// needs at least size + 1 numbers.
			myWidths = split(serializer.getString("widths", join(myWidths)));
			myHeights = split(serializer.getString("heights", join(myHeights)));
			myUVX = split(serializer.getString("uvx", join(myUVX)));
			myUVY = split(serializer.getString("uvy", join(myUVY)));
			setTexture(serializer.getStr("texture", Str.Empty));
			buildMesh();
			if (callOnCreate)
			{
				onCreated();
			}
		}

		private static string join(float[] values)
		{
			string[] parts = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				// Invariant culture writes '.' decimals and split parses with the same culture, so
				// files read alike under any locale.
				parts[i] = values[i].ToString(CultureInfo.InvariantCulture);
			}
			return string.Join(";", parts);
		}

		private static float[] split(string text)
		{
			string[] parts = text.Split(';');
			float[] values = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				// float.Parse throws on a piece that is not a number, such as the empty one from
				// ";;".
				values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
			}
			return values;
		}
	}
}
