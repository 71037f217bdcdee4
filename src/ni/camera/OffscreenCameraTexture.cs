using UnityEngine;
using ni.game.based;
using ni.utils.material;
using ni.utils.mesh;
using App.Jobs;

namespace ni.camera
{
	/// <summary>
	/// A camera that renders what the main camera sees into a texture of myTextureSizeX x
	/// myTextureSizeY pixels, shown on a quad covering the view. Camera effects added with
	/// AddComponent go onto that camera.
	/// </summary>
	public class OffscreenCameraTexture : BaseObject
	{
		public int myTextureSizeX = 256;
		public int myTextureSizeY = 256;

		private Camera myCamera;
		private RenderTexture myTexture;
		private Mesh myMesh;

		/// <summary>
		/// Builds the camera, the texture and the quad; called once the sizes are set.
		/// </summary>
		public void _onCreated()
		{
			Camera mainCamera = GameContext.MainCamera();

			GameObject cameraObject = new GameObject("OffscreenCamera");
			cameraObject.transform.SetParent(transform, false);
			cameraObject.transform.position = mainCamera.transform.position;
			myCamera = cameraObject.AddComponent<Camera>();
			myCamera.orthographic = true;
			myCamera.orthographicSize = mainCamera.orthographicSize;

			myTexture = new RenderTexture(myTextureSizeX, myTextureSizeY, 24);
			myTexture.name = name;
			myCamera.targetTexture = myTexture;

			float height = mainCamera.orthographicSize * 2f;
			myMesh = MeshUtils.createPlaneMesh(this, height * mainCamera.aspect, height);
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			meshRenderer.material.shader = MaterialUtils.shaderUnlitTransparent;
			meshRenderer.material.mainTexture = myTexture;
		}

		public Camera getCamera()
		{
			return myCamera;
		}

		public T AddComponent<T>() where T : Component
		{
			return myCamera.gameObject.AddComponent<T>();
		}

		protected override void onDestroyEvent()
		{
			if (myCamera != null)
			{
				myCamera.targetTexture = null;
			}
			if (myTexture != null)
			{
				Destroy(myTexture);
			}
			MeshUtils.freeMesh(myMesh);
			base.onDestroyEvent();
		}
	}
}
