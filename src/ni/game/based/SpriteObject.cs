using App.Editor.Events;
using App.Jobs;
using ni.animation;
using ni.serialization;
using ni.utils.material;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
	/// <summary>
	/// A textured quad centred on the object, PIXELS_PER_UNIT texture pixels to a unit. A texture
	/// may hold several equal frames side by side, of which one is shown.
	/// </summary>
	public class SpriteObject : DisplayObject
	{
		private Str myTexturePath = Str.Empty;
		private Vector2 mySize = Vector2.zero;
		private int myFrameCount = 1;
		private int myFrame;
		private Mesh myMesh;
		private MeshRenderer myMeshRenderer;
		private BoxCollider myBoxCollider;

		protected override void onBaseObjectConstructed(Entity thisEntity)
		{
			base.onBaseObjectConstructed(thisEntity);
			myMesh = new Mesh();
			myMesh.name = "SpriteObject";
			addComponent<MeshFilter>().sharedMesh = myMesh;
			myMeshRenderer = addComponent<MeshRenderer>();
			myMeshRenderer.sharedMaterial = MaterialUtils.allocMaterialHSBA("SpriteObject");
			rendererHolder = new RendererHolder(myMeshRenderer, TransformDataComponent, delegate { }, () => true);
			thisEntity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex).renderer = rendererHolder;
		}

		/// <summary>
		/// Shows a texture of the Common resources. With a collider the sprite takes mouse input
		/// over its whole quad; without one, clicks pass through to what lies behind.
		/// </summary>
		public void setSprite(Str texturePath, bool withCollider)
		{
			myTexturePath = texturePath;
			Texture texture = GameContext.ProfileStore.LoadCommonResource<Texture>(texturePath).Asset();
			myMeshRenderer.sharedMaterial.mainTexture = texture;
			mySize = new Vector2(texture.width / PIXELS_PER_UNIT / myFrameCount, texture.height / PIXELS_PER_UNIT);
			buildQuad();
			if (withCollider)
			{
				if (myBoxCollider == null)
				{
					myBoxCollider = addComponent<BoxCollider>();
				}
				myBoxCollider.size = new Vector3(mySize.x, mySize.y, 0f);
			}
		}

		public Vector2 getSize()
		{
			return mySize;
		}

		public override Collider getCollider()
		{
			return myBoxCollider;
		}

		/// <summary>
		/// The texture is split into this many frames side by side; set it before the sprite.
		/// </summary>
		protected void setFrameCount(int frameCount)
		{
			myFrameCount = frameCount;
		}

		protected void setFrame(int frame)
		{
			myFrame = frame;
			buildQuad();
		}

		private void buildQuad()
		{
			float halfX = mySize.x / 2f;
			float halfY = mySize.y / 2f;
			float u0 = (float)myFrame / myFrameCount;
			float u1 = (float)(myFrame + 1) / myFrameCount;
			myMesh.Clear();
			myMesh.vertices = new Vector3[]
			{
				new Vector3(-halfX, halfY, 0f), new Vector3(halfX, halfY, 0f),
				new Vector3(-halfX, -halfY, 0f), new Vector3(halfX, -halfY, 0f)
			};
			myMesh.uv = new Vector2[] { new Vector2(u0, 1f), new Vector2(u1, 1f), new Vector2(u0, 0f), new Vector2(u1, 0f) };
			myMesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
			myMesh.RecalculateBounds();
		}

		public override Bounds calculateFrameAABB()
		{
			return new Bounds(Vector3.zero, new Vector3(mySize.x, mySize.y, 0f));
		}

		public override float getWindowWidth()
		{
			return mySize.x;
		}

		public override float getWindowHeight()
		{
			return mySize.y;
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			serializeTransformData(serializer);
			serializer.add("sprite", myTexturePath);
			if (myBoxCollider != null)
			{
				serializer.add("collider", true);
			}
		}

		/// <summary>
		/// "sprite" is a texture path of the Common resources; "collider" true makes it clickable.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			unSerializeTransformData(serializer);
			Str sprite = serializer.getStr("sprite", Str.Empty);
			if (!Str.isNullOrEmpty(sprite))
			{
				setSprite(sprite, serializer.getBool("collider", false));
			}
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
