/*
 * Caches Unity resources per locale. ResourceLoader keeps a handle for each asset in a bucket
 * keyed by path: one bucket is the platform's current one, the other is a shared "Common" bucket.
 * A request checks both caches, then loads from "<locale>/<path>" and then "Common/<path>",
 * caching the asset in the bucket it came from. If that fails and the file name ends in
 * "_<suffix>", all variants of the base name are loaded and cached by index, and the request is
 * retried once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Jobs;
using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace App.Cheats
{
	public class ResourceBucket
	{
		private readonly Str locale;
		public readonly Dictionary<Str, object> loadedResources = new Dictionary<Str, object>();
		public readonly List<UnityEngine.Object> unloadableAssets = new List<UnityEngine.Object>();

		public ResourceBucket(Str locale)
		{
			this.locale = locale;
		}

		public Str Locale()
		{
			return this.locale;
		}

		/// <summary>
		/// Only the assets listed in unloadableAssets are unloaded here. Every other cached handle
		/// is simply dropped from the dictionary.
		/// </summary>
		public void UnloadAll()
		{
			for (int i = 0; i < unloadableAssets.Count; i++)
			{
				UnityEngine.Resources.UnloadAsset(unloadableAssets[i]);
			}
			unloadableAssets.Clear();
			loadedResources.Clear();
		}
	}

	public class ResourceLoader
	{
		private static bool isLog = true;
		/// <summary>
		/// The bucket is named "Common", so its name also serves as the "Common/" folder prefix
		/// when LoadAllVariants builds paths.
		/// </summary>
		private readonly ResourceBucket commonResourcesContainer = new ResourceBucket(commonStr);
		private static readonly Str commonStr = Str.create("Common");

		/// <summary>
		/// Caches each loaded asset as "&lt;path&gt;_&lt;index&gt;", numbered by array position
		/// rather than asset name. For example, three sprites under "Ui/icon" become "Ui/icon_0" to
		/// "Ui/icon_2". When nothing is found the result is an empty array.
		/// </summary>
		public ResourceHandle<T>[] LoadAllVariants<T>(ResourceBucket locale, Str path) where T : UnityEngine.Object
		{
			string fullPath = locale.Locale().String + "/" + path.String;
			T[] resources = UnityEngine.Resources.LoadAll<T>(fullPath);
			ResourceHandle<T>[] result = new ResourceHandle<T>[resources.Length];
			for (int i = 0; i < resources.Length; i++)
			{
				T resource = resources[i];
				Str resourcePath = Str.create(path.String + "_" + i.ToString());
				ResourceHandle<T> managedResource = new ResourceHandle<T>(resource, resourcePath);
				this.addResource(locale, resourcePath, managedResource);
				result[i] = managedResource;
			}
			return result;
		}

		/// <summary>
		/// Falls back to the common bucket only when the current bucket yields no variants.
		/// </summary>
		public ResourceHandle<T>[] LoadVariants<T>(Str path) where T : UnityEngine.Object
		{
			ResourceBucket locale = GameContext.Platform.getCurrentResourceContainer();
			ResourceHandle<T>[] result = this.LoadAllVariants<T>(locale, path);

			if (result.Length == 0)
			{
				return this.LoadAllVariants<T>(this.commonResourcesContainer, path);
			}

			return result;
		}

		public ResourceHandle<T> GetResource<T>(ResourceBucket locale, Str path) where T : UnityEngine.Object
		{
			return this.getAdditionalResource<T>(locale, path);
		}

		/// <summary>
		/// Looks only in the cache and never loads. A missing path gives null, and a path cached
		/// with a different T throws InvalidCastException.
		/// </summary>
		private ResourceHandle<T> getAdditionalResource<T>(ResourceBucket locale, Str path) where T : UnityEngine.Object
		{
			object resource;
			bool hasResource = locale.loadedResources.TryGetValue(path, out resource);
			if (resource != null)
			{
				Log("resource found in " + path);
			}
			else
			{
				Log2("resource not found in " + path);
			}

			try
			{
				return (ResourceHandle<T>)resource;
			}
			catch (System.InvalidCastException e)
			{
				throw e;
			}
		}

		private static void Log(string l)
		{
			if (!isLog)
			{
				return;
			}
		}

		private static void Log2(string l)
		{
			if (!isLog)
			{
				return;
			}
		}

		/// <summary>
		/// Loads "Common/&lt;path&gt;" on a cache miss and throws ResourceLoadException if the
		/// asset is absent.
		/// </summary>
		public ResourceHandle<T> LoadCommonResource<T>(Str filePath) where T : UnityEngine.Object
		{
			ResourceHandle<T> managedResource = this.getAdditionalResource<T>(this.commonResourcesContainer, filePath);

			if (managedResource == null)
			{
				string commonFilePath = "Common/" + filePath.String;
				T resource = UnityEngine.Resources.Load<T>(commonFilePath);
				if (resource == null)
				{
					throw new ResourceLoadException("Cannot load common resource: " + filePath);
				}
				managedResource = new ResourceHandle<T>(resource, filePath);
				this.addResource(this.commonResourcesContainer, filePath, managedResource);
			}

			return managedResource;
		}

		public ResourceHandle<T> GetResourceOrFail<T>(Str filePath) where T : UnityEngine.Object
		{
			return this._getUsualResource<T>(filePath, 0);
		}

		/// <summary>
		/// Throws only when there is no current locale bucket or its name is empty. Otherwise the
		/// result may be null when every step fails.
		/// </summary>
		private ResourceHandle<T> _getUsualResource<T>(Str filePath, int recursionDepth) where T : UnityEngine.Object
		{
			Log("resource requested => " + filePath);
			ResourceBucket locale = GameContext.Platform.getCurrentResourceContainer();
			if (locale == null || locale.Locale().String.Length == 0)
			{
				throw new MissingComponentException("locale == null || locale.Length == 0 ===> " + filePath);
			}

			var managedResource = this.getAdditionalResource<T>(locale, filePath);

			if (managedResource == null)
			{
				managedResource = this.getAdditionalResource<T>(this.commonResourcesContainer, filePath);
			}

			if (managedResource == null)
			{
				ResourceBucket currentLocale = locale;
				string fullFilePath = locale.Locale().String + "/" + filePath;
				T resource = UnityEngine.Resources.Load<T>(fullFilePath);
				if (resource == null)
				{
					Log2("resource not found in " + fullFilePath);
					fullFilePath = "Common/" + filePath;
					currentLocale = this.commonResourcesContainer;
					resource = UnityEngine.Resources.Load<T>(fullFilePath);
				}

				if (resource != null)
				{
					Log("resource found in " + fullFilePath);
					managedResource = new ResourceHandle<T>(resource, filePath);
					this.addResource(currentLocale, filePath, managedResource);
				}
				else
				{
					Log2("resource not found in " + fullFilePath);
				}

			}

			// Trace for "Ui/icon_2": the last slash is at index 2 and the underscore at 7, so
			// "Ui/icon" is loaded as variants. The retry at depth 1 then finds "Ui/icon_2" if at
			// least three variants exist, and depth 1 returns null instead of recursing again.
			if (managedResource == null)
			{
				if (recursionDepth == 1)
				{
					return null;
				}
				int lastSlashIndex = filePath.String.LastIndexOf("/");
				int lastDelimiterIndex = filePath.String.LastIndexOf("_");

				if (lastSlashIndex != -1 && lastDelimiterIndex != -1 && (lastDelimiterIndex > lastSlashIndex))
				{
					string dir = filePath.String.Substring(0, lastSlashIndex);
					lastSlashIndex++;
					string namePart = filePath.String.Substring(lastSlashIndex, lastDelimiterIndex - lastSlashIndex);
					Str path = Str.create(dir + "/" + namePart);

					var managedResourceArray = LoadVariants<T>(path);
					if (managedResourceArray.Length > 0)
					{
						try
						{
							managedResource = _getUsualResource<T>(filePath, 1);
						}
						catch (System.StackOverflowException e)
						{
							GameContext.Errors.registerException(e, string.Empty);
							throw e;
						}
					}
				}
			}

			return managedResource;
		}

		public void SavePng(Str filePath, string fullPath)
		{
			Texture2D currentTexture = getResourceAsCopyTexture2D(filePath);

			byte[] textureBytes = currentTexture.EncodeToPNG();
			File.WriteAllBytes(fullPath, textureBytes);
			BaseObject.destroy(currentTexture, 0f);
		}

		public void SaveJpg(Str filePath, string fullPath)
		{
			Texture2D currentTexture = getResourceAsCopyTexture2D(filePath);

			byte[] textureBytes = currentTexture.EncodeToJPG(100);
			File.WriteAllBytes(fullPath, textureBytes);
			BaseObject.destroy(currentTexture, 0f);
		}

		/// <summary>
		/// Copies the sprite's whole source texture, not just its rectangle, into a new ARGB32
		/// texture without mipmaps. GetPixels requires the source texture to be readable, and the
		/// Save methods destroy the copy after encoding.
		/// </summary>
		private Texture2D getResourceAsCopyTexture2D(Str filePath)
		{
			Sprite currentSprite = GetResourceOrFail<Sprite>(filePath).Asset();
			Texture2D tempTexture = currentSprite.texture;
			Texture2D currentTexture = new Texture2D(tempTexture.width, tempTexture.height, TextureFormat.ARGB32, false);
			currentTexture.SetPixels(0, 0, tempTexture.width, tempTexture.height, tempTexture.GetPixels());
			currentTexture.Apply();

			return currentTexture;
		}

		public void SaveBytes(Str filePath, string fullPath)
		{
			TextAsset txt = GetResourceOrFail<TextAsset>(filePath).Asset();
			byte[] textureBytes = txt.bytes;

			if (File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
			FileStream file = File.Create(fullPath);
			BinaryWriter binary = new BinaryWriter(file);
			binary.Write(textureBytes);
			file.Close();
		}

		/// <summary>
		/// Only Texture2D assets whose name contains "levelback" are tracked for explicit
		/// unloading.
		/// </summary>
		private void addResource<T>(ResourceBucket locale, Str path, ResourceHandle<T> managedResource) where T : UnityEngine.Object
		{
			locale.loadedResources[path] = managedResource;
			if (managedResource.Asset() is Texture2D)
			{
				if (managedResource.Asset().name.Contains("levelback"))
				{
					locale.unloadableAssets.Add(managedResource.Asset());
				}
			}
		}

		/// <summary>
		/// The buckets are cleared first so their handles no longer hold the assets when
		/// UnloadUnusedAssets runs.
		/// </summary>
		public void UnloadUnused()
		{
			GameContext.Platform.getCurrentResourceContainer().UnloadAll();
			this.commonResourcesContainer.UnloadAll();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		/// <summary>
		/// The path must resolve as a Sprite. It is then removed from both the current and the
		/// common cache.
		/// </summary>
		public void UnloadResource(Str path)
		{
			UnityEngine.Resources.UnloadAsset(this.GetResourceOrFail<Sprite>(path).Asset());
			GameContext.Platform.getCurrentResourceContainer().loadedResources.Remove(path);
			this.commonResourcesContainer.loadedResources.Remove(path);
		}

		public void Reset()
		{
		}
	}


	public class ResourceHandle<T0> where T0 : UnityEngine.Object
	{
		private T0 myResource;
		private Str myPath;

		public ResourceHandle(T0 myResource, Str filePath)
		{
			this.myResource = myResource;
			myPath = filePath;
		}

		public void Release()
		{
			GameContext.ProfileStore.LoadVariants<T0>(myPath);
		}

		public T0 Asset()
		{
			return myResource;
		}
		public Str Key()
		{
			return myPath;
		}
	}

}
