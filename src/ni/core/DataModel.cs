/*
 * Fills a data model from JSON. Each item of a "resources" array becomes a GameResource keyed by
 * its name. Each item of a "gameObjectsDescriptors" array names a descriptor file, which is opened
 * in turn. The file's "roles" entries are registered as object descriptors, its "craft" entries as
 * craft descriptors, and its "calcvars" entries as game-logic float variables. Each role
 * descriptor also records its source path, which getGameObjectDescriptorFileName reports later.
 */
using System;

using Alignments;
using App.Jobs;
using ni.game.gameresources;
using ni.game.logic;
using ni.serialization;
using ni.utils.str;

namespace ni.core
{
    public class DataModel : ISerializable
    {
		/// <summary>
		/// This is the path passed to createFromTextFile when loading. The full path below is only
		/// recorded per descriptor and is never used for loading.
		/// </summary>
		private static string descriptorsPath = "Config/descriptors/";
	    private static string descriptorsFullPath = "Resources/Common/Config/descriptors/";

	    private LookupMap<Str, GameResource> myResourcesMap = new LookupMap<Str, GameResource>();
		private LookupMap<GameObjectDescriptor, string> myGameObjectDescriptorFileMap = new LookupMap<GameObjectDescriptor, string>();

	    public GameResource getResource(Str name)
	    {
		    return myResourcesMap.Get(name);
	    }

	    public virtual void serialize(JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {
            // Loading resources
            JsonSerializer.Array resourcesNodeArray = serializer.getArray("resources");
            // A missing "resources" array leaves the map empty instead of failing, and the same
            // holds for every array read below.
            if (resourcesNodeArray != null) {
				for (int i = 0; i != resourcesNodeArray.size(); ++i) {
					JsonSerializer node = resourcesNodeArray.getItem(i);
					GameResource res = new GameResource();
					res.unSerialize(node);

					myResourcesMap.Put(res.getName(), res);
				}
            }

            // Descriptors
            JsonSerializer.Array gameObjectsDescriptorsArray = serializer.getArray("gameObjectsDescriptors");
            if (gameObjectsDescriptorsArray != null) {
	            for (int i = 0; i != gameObjectsDescriptorsArray.size(); ++i) {
		            JsonSerializer node = gameObjectsDescriptorsArray.getItem(i);
		            // An entry without a "file" key yields the empty default, which
		            // loadGameObjectsDescriptor skips.
		            loadGameObjectsDescriptor(node.getString("file",string.Empty));
	            }
            }
        }

		private void loadGameObjectsDescriptor(string file)
		{
			// An empty name, or a file that createFromTextFile returns as null, is skipped
			// silently, so one bad entry does not stop the remaining files from loading.
			if (string.IsNullOrEmpty(file)) {
				return;
			}
			JsonSerializer serializer = JsonSerializer.createFromTextFile(Str.create(descriptorsPath + file), false);
			if (serializer == null) {
				return;
            }

            JsonSerializer.Array entitiesArray = serializer.getArray("roles");
            if (entitiesArray != null)
            {
                for (var i = 0; i < entitiesArray.size(); ++i)
                {
                    JsonSerializer node = entitiesArray.getItem(i);
                    var descriptor = new GameObjectDescriptor();
                    descriptor.unSerialize(node);

                    // Registration happens before the path is recorded, and both happen per
                    // descriptor. For example, a file with three roles adds three registrations
                    // and three map entries, all pointing at the same path.
                    GameContext.ObjectDescriptors.registerDescriptor(descriptor);
                    myGameObjectDescriptorFileMap.Put(descriptor, descriptorsFullPath + file);
                }
            }

            JsonSerializer.Array craftsArray = serializer.getArray("craft");
            if (craftsArray != null)
            {
                for (var i = 0; i < craftsArray.size(); ++i)
                {
                    JsonSerializer node = craftsArray.getItem(i);
                    GameContext.ObjectDescriptors.registerCraftDescriptor(node);
                }
            }

			JsonSerializer.Array calcVarsArray = serializer.getArray("calcvars");
			if (calcVarsArray != null)
			{
				for (var i = 0; i < calcVarsArray.size(); ++i)
				{
					JsonSerializer node = calcVarsArray.getItem(i);
					// Each calc variable is added as a float tagged clearAfterLevelLoading, with a
					// value of 0 when "value" is absent.
					GameContext.GameLogic.addVariableFloat(node.getStr("name"), Str.create("clearAfterLevelLoading"), node.getFloat("value", 0f), string.Empty);
				}
			}
		}

	    public string getGameObjectDescriptorFileName(GameObjectDescriptor descriptor)
	    {
		    // A descriptor that was not loaded from a descriptor file gives the empty string,
		    // never null.
		    if (myGameObjectDescriptorFileMap.ContainsKey(descriptor))
		    {
			    return myGameObjectDescriptorFileMap.Get(descriptor);
		    }

		    return string.Empty;
	    }
    }
}
