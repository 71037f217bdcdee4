/*
 * Looks up the sprite shaders by name once, when the class is first used, and makes named
 * materials from them; each alloc call builds a new Material, which the matching free call
 * destroys.
 */
using UnityEngine;

namespace ni.utils.material
{
	/// <summary>
	/// The shaders of the game's sprites and the materials made from them.
	/// </summary>
	public static class MaterialUtils
	{
		public static readonly Shader shaderHSBA = Shader.Find("NI/HSBA");
		public static readonly Shader shaderHSBAWithTiling = Shader.Find("NI/HSBAWithTiling");
		public static readonly Shader shaderUVParticles = Shader.Find("NI/UVParticles");
		public static readonly Shader shaderUnlitTransparent = Shader.Find("Unlit/Transparent");
		private static readonly Shader shaderComplexTint = Shader.Find("NI/ComplexTint");

		public static Material allocMaterialHSBA(string name)
		{
			return allocMaterial(shaderHSBA, name);
		}

		public static void freeMaterialHSBA(Material material)
		{
			freeMaterial(material);
		}

		public static Material allocMaterialComplexTint(string name)
		{
			return allocMaterial(shaderComplexTint, name);
		}

		public static void freeMaterialComplexTint(Material material)
		{
			freeMaterial(material);
		}

		private static Material allocMaterial(Shader shader, string name)
		{
			Material material = new Material(shader);
			material.name = name;
			return material;
		}

		private static void freeMaterial(Material material)
		{
			if (material != null)
			{
				// Unity's Object.Destroy takes effect at the end of the current frame; a material
				// already destroyed compares equal to null, so freeing it again does nothing.
				Object.Destroy(material);
			}
		}
	}
}
