/*
 * Wraps one mutable JSON object tree so game objects can write and read typed key/value pairs,
 * nested objects and arrays, and turn the tree into text and back. Writers and the nested Array
 * wrapper hand out new JsonSerializer instances that share the same underlying JSONObject, so
 * values added through a returned child land in the parent tree. Readers take a key and a default,
 * and their out-variants also report whether the key was found. Static factories load text from a
 * file path, an external Assets/Resources text file or a Unity TextAsset, and return null when
 * parsing yields no object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ni.animation;
using ni.utils.json;
using App.Cheats;
using App.Editor.Events;
using ni.game.based;
using ni.animation.mesh;
using ni.game.logic;
using ni.utils.math;
using ni.utils.str;

namespace ni.serialization
{
    public class JsonSerializer : ISerializer
    {
        /// <summary>
        /// Parent folder used by the one-argument createFromTextFile overload, so a resource path
        /// such as "x" resolves as "Common/x".
        /// </summary>
        private static readonly Str str_Common = Str.create("Common");

        /// <summary>
        /// The tree that all reads and writes go to; unSerialize replaces it, and validate and the
        /// factories treat null here as a failed parse.
        /// </summary>
        private JSONObject myObject;

        /// <summary>
        /// Wraps an existing object without copying it, so writes through this serializer change
        /// that object in place.
        /// </summary>
        public JsonSerializer(JSONObject jsonObject)
        {
            myObject = jsonObject;
        }

        public JsonSerializer()
        {
            myObject = new JSONObject();
        }

        public bool containsKey(string key)
        {
            return myObject.containsKey(key);
        }

        /// <summary>
        /// A null value throws NullArgumentException naming the key; otherwise the Str's text is
        /// stored as a JSON string.
        /// </summary>
        public void add(string key, Str value)
        {
            if (value == null)
            {
                throw new NullArgumentException("Value must be not null, key == " + key);
            }
            myObject.Add(key, new JSONString(value.String));
        }

        public void add(string key, string value)
        {
            if (value == null)
            {
                throw new NullArgumentException("Value must be not null, key == " + key);
            }
            myObject.Add(key, new JSONString(value));
        }

        /// <summary>
        /// Chooses integer or float storage: a value that is not a float and whose ToString parses
        /// as a long goes to add(key, long), so a boxed int 5 gives "5" and is stored as a long.
        /// Everything else is unboxed with (float)value, which succeeds only when the boxed type is
        /// exactly float; a null value fails at GetType.
        /// </summary>
        public void add(string key, IComparable value)
        {
            long i = 0;
            if (value.GetType() != typeof(float) && NIMathUtils.TryParse(value.ToString(), out i))
            {
                add(key, i);
            } else
            {
                add(key, (float)value);
            }
        }

        /// <summary>
        /// Inserts a fresh empty object under the key and returns a serializer over that same
        /// object, so callers fill the child after it is already attached.
        /// </summary>
        public JsonSerializer addObject(string key)
        {
            JSONObject emptyObject = new JSONObject();
            myObject.Add(key, emptyObject);
            return new JsonSerializer(emptyObject);
        }

        /// <summary>
        /// Attaches the given serializer's object itself, not a copy, and returns that serializer
        /// so later writes through it still show up under the key.
        /// </summary>
        public JsonSerializer addObject(string key, JsonSerializer objSerializer)
        {
            myObject.Add(key, objSerializer.myObject);
            return objSerializer;
        }

        public void add(string key, float value)
        {
            myObject.Add(key, new JSONNumber(value));
        }

        public void add(string key, int value)
        {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(string key, long value)
        {
            myObject.Add(key, new JSONLong(value));
        }

        public void add(string key, bool value)
        {
            myObject.Add(key, new JSONBool(value));
        }

        public void remove(string key)
        {
            myObject.Remove(key);
        }

        public string getNodeKey(int index)
        {
            return myObject.getKey(index);
        }

        public string getNode(int index)
        {
            return (string)myObject[index];
        }

        /// <summary>
        /// Walks positions 0, 1, 2 and so on, stopping at the first one whose indexer returns null;
        /// an object with no entries gives an empty list.
        /// </summary>
        public List<JSONNode> getNodes()
        {
            List<JSONNode> nodes = new List<JSONNode>();

            int i = 0;
            while (true)
            {
                JSONNode node = myObject[i];
                if (node == null)
                {
                    break;
                }
                nodes.Add(node);

                ++i;
            }

            return nodes;
        }

        /// <summary>
        /// Same walk as getNodes, but over key names, ending at the first null key.
        /// </summary>
        public List<string> getKeys()
        {
            List<string> keys = new List<string>();
            
            int i = 0;
            while (true)
            {
                string key = myObject.getKey(i);
                if (key == null)
                {
                    break;
                }
                keys.Add(key);

                ++i;
            }

            return keys;
        }

        /// <summary>
        /// Picks the numeric type from the stored text: without a "." it must parse as a long, so
        /// "12" gives 12L; with one it must parse as a float, so "1.5" gives 1.5f. Text that fails
        /// its parse, such as "abc", throws NotImplementedException.
        /// </summary>
        public object getValue(string key)
        {

            string strValue = (string)myObject[key];
            if (strValue.IndexOf(".") == -1)
            {
                long value = 0;
                if (NIMathUtils.TryParse(strValue, out value))
                {
                    return value;
                }
            }
            else
            {
                float value = 0.0f;
                if (NIMathUtils.TryParse(strValue, out value))
                {
                    return value;
                }
            }
            throw new NotImplementedException("ask dana how to implement");
        }

        /// <summary>
        /// Returns the default only when the key is absent; a present key is converted by the
        /// node's float cast whatever its JSON type.
        /// </summary>
        public float getFloat(string key, float defaultValue = 0)
        {
            JSONNode value = myObject.getValue(key);
            return value==null?defaultValue:(float)value;
        }

        /// <summary>
        /// Out-variant of getFloat: when the key is absent, value gets the default and the result
        /// is false; otherwise the result is true.
        /// </summary>
        public bool _getFloat(string key, out float value, float defaultValue = 0)
        {
            JSONNode jnode = myObject.getValue(key);
            if(jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = (float)jnode;
            return true;
        }

        /// <summary>
        /// Both the stored value and the default go through roundXdigits with 2 digits, so callers
        /// get the same precision either way.
        /// </summary>
        public float getFloatRounded2(string key, float defaultValue = 0)
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? NIMathUtils.roundXdigits(defaultValue, 2) : NIMathUtils.roundXdigits((float)value, 2);
        }

        public bool _getFloatRounded2(string key, out float value, float defaultValue = 0)
        {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null) {
                value = NIMathUtils.roundXdigits(defaultValue, 2);
                return false;
            }
            value = NIMathUtils.roundXdigits((float)jnode, 2);
            return true;
        }

        /// <summary>
        /// Missing keys give the default; the int, long, bool and string getters below follow the
        /// same absent-key rule, and each out-overload also returns whether the key was present.
        /// </summary>
        public int getInt(string key, int defaultValue = 0)
        {   
            JSONNode value = myObject.getValue(key);
            return value == null ? defaultValue : (int)value;
        }

        public bool getInt(string key, out int value, int defaultValue = 0) {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = (int)jnode;
            return true;
        }

        public long getLong(string key, long defaultValue = 0)
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? defaultValue : (long)value;
        }

        public bool getLong(string key, out long value, long defaultValue = 0)
        {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = (long)jnode;
            return true;
        }

        public bool getBool(string key, bool defaultValue = false)
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? defaultValue : (bool)value;
        }

        public bool getBool(string key, out bool value, bool defaultValue = false) {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = (bool)jnode;
            return true;
        }

        public JSONNode getJSONNode(string key)
        {
            return myObject.getValue(key);
        }

        /// <summary>
        /// Unlike the getters, this uses the key indexer; a null node gives null, while a present
        /// value is cast to JSONObject, so a value that is not an object throws
        /// InvalidCastException.
        /// </summary>
        public JsonSerializer getObject(string key)
        {
            JSONNode value = myObject[key];
            if (value == null)
            {
                return null;
            }

            return new JsonSerializer((JSONObject)value);
        }

        /// <summary>
        /// True when a value node exists for the key, which is the same test the getters use before
        /// falling back to their defaults.
        /// </summary>
        public bool hasKey(string key)
        {
            return myObject.getValue(key) != null;
        }

        /// <summary>
        /// An absent key yields Str.Empty rather than null.
        /// </summary>
        public Str getStr(string key)
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? Str.Empty : Str.create((string)value);
        }

        public Str getStr(string key, Str defaultValue)
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? defaultValue : Str.create((string)value);
        }

        public bool getStr(string key, out Str value, Str defaultValue)
        {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = Str.create((string)jnode);
            return true;
        }

        public string getString(string key, string defaultValue = "")
        {
            JSONNode value = myObject.getValue(key);
            return value == null ? defaultValue : (string)value;
        }

        public bool getString(string key, out string value, string defaultValue = "") {
            JSONNode jnode = myObject.getValue(key);
            if (jnode == null)
            {
                value = defaultValue;
                return false;
            }
            value = (string)jnode;
            return true;
        }

        /// <summary>
        /// Attaches the given array, or a new empty one when none is passed, and returns a wrapper
        /// sharing it so items added later appear under the key.
        /// </summary>
        public Array addArray(string key, JSONArray array = null)
        {
            if (array == null)
            {
                array = new JSONArray();
            }
            myObject.Add(key, array);
            return new Array(array);
        }

        /// <summary>
        /// Uses as rather than a cast, so a null node and a value that is not an array both return
        /// null; hue-change loading in MeshAnimatorSerializer relies on that null check.
        /// </summary>
        public Array getArray(string key)
        {
            JSONNode value = myObject[key];
            JSONArray array = value as JSONArray;
            if (array == null)
            {
                return null;
            }

            return new Array(array);
        }

        /// <summary>
        /// Indents nested levels with four spaces; serializeWithIndent takes any indent string, and
        /// serializeWithoutIndent uses the overload without one.
        /// </summary>
        public string serialize()
        {
			return myObject.ToString(new StringBuilder(), "    ").ToString();
		}

        public string serializeWithIndent(string indent)
        {
            return myObject.ToString(new StringBuilder(), indent).ToString();
        }

        public string serializeWithoutIndent() {
            return myObject.ToString(new StringBuilder()).ToString();
        }


        /// <summary>
        /// Replaces the current tree with the parsed one; because of the cast, a root that is not
        /// an object throws, while a null parse result leaves myObject null for validate and the
        /// factories to detect.
        /// </summary>
        public void unSerialize(string text)
        {
            myObject = (JSONObject)JSON.Parse(text);
        }

        public bool validate()
        {
            return myObject != null;
        }

        /// <summary>
        /// Loads the file in safe mode, so a missing file or a null parse returns
        /// default(TSerializable) instead of throwing; otherwise obj reads itself from the tree and
        /// is returned, unless myObject is null once it has finished.
        /// </summary>
        public static TSerializable unSerialize<TSerializable> (string filePath, TSerializable obj)
            where TSerializable : ISerializable
        {
            JsonSerializer serializer = create(filePath, true);
            if (serializer == null)
            {
                return default(TSerializable);
            }

            obj.unSerialize(serializer);
            if (serializer.myObject == null)
            {
                return default(TSerializable);
            }
            return obj;
        }

        /// <summary>
        /// Reads the whole file and parses it. A missing file returns null when safe is true and
        /// throws FileNotFoundException otherwise; a null parse result returns null in either mode.
        /// </summary>
        public static JsonSerializer create(string filePath, bool safe = false)
        {
            TextFile reader = new TextFile(filePath);
            if(!reader.Exists()) {
                if(safe) {
                    return null;
                }
                throw new System.IO.FileNotFoundException("Cannot find file: " + filePath);
            }
            string data = reader.readAllContent();

            JsonSerializer serializer = new JsonSerializer();
            serializer.unSerialize(data);
            if (serializer.myObject == null)
            {
                return null;
            }
            return serializer;
        }

        /// <summary>
        /// Same flow as unSerialize, but the path goes through createFromTextFile under the Common
        /// folder, which throws when neither the external file nor the resource exists.
        /// </summary>
        public static TSerializable unSerializeAsText<TSerializable>(string filePath, TSerializable obj)
            where TSerializable : ISerializable
        {
            JsonSerializer serializer = createFromTextFile(Str.create(filePath));
            if (serializer == null)
            {
                return default(TSerializable);
            }

            obj.unSerialize(serializer);
            if (serializer.myObject == null)
            {
                return default(TSerializable);
            }
            return obj;
        }

        /// <summary>
        /// Returns null instead of a serializer when the text parses to null.
        /// </summary>
        public static JsonSerializer createFromText(string text)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.unSerialize(text);
            if (serializer.myObject == null)
            {
                return null;
            }
            return serializer;
        }

        public static JsonSerializer createFromTextFile(Str resPath, bool mustExist = true)
        {
            return createFromTextFile(str_Common, resPath, mustExist);
        }

        /// <summary>
        /// Converts both parts to plain strings; parentPath must be non-null here because its
        /// String is read.
        /// </summary>
        public static JsonSerializer createFromTextFile(Str parentPath, Str resPath, bool mustExist = true)
        {
            return createFromTextFile(parentPath.String, resPath.String, mustExist);
        }

        /// <summary>
        /// Lookup order is the external file Assets/Resources/&lt;path&gt;.txt first, then
        /// Resources.Load of &lt;path&gt; as a TextAsset. With parent "Common" and resource "x", it
        /// tries Assets/Resources/Common/x.txt and then the resource Common/x. A null parent uses
        /// the resource path alone.
        /// </summary>
        public static JsonSerializer createFromTextFile(string parentPath, string resPath, bool mustExist = true)
        {
            string path = parentPath == null ? resPath : parentPath + "/" + resPath;

            //try texts as an external file
            JsonSerializer serializer = null;
            serializer = create("Assets/Resources/" + path + ".txt", true);
            if (serializer != null) {
                return serializer;
            }

            // Reached only when the external file is missing or did not parse; a missing asset
            // throws when mustExist is true and returns null otherwise.
            UnityEngine.TextAsset textAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            if (textAsset == null)
            {
                if (mustExist) {
                    throw new System.IO.FileNotFoundException("Cannot find file: " + path);
                }
                return null;
            }

            // May still return null when the asset text parses to null, even when mustExist is
            // set.
            return createFromText(textAsset.text);
        }

        /// <summary>
        /// Wraps a JSONArray whose items are objects; the serializers it returns share those
        /// objects with the array.
        /// </summary>
        public class Array
        {
            private JSONArray myArray;

            public Array(JSONArray array)
            {
                myArray = array;
            }

            public JSONArray getJSONArray()
            {
                return myArray;
            }

            /// <summary>
            /// Appends a new empty object and returns a serializer over it, so fields written
            /// afterwards belong to the appended item.
            /// </summary>
            public JsonSerializer addItem()
            {
                JSONObject emptyObject = new JSONObject();
                myArray.Add(emptyObject);
                return new JsonSerializer(emptyObject);
            }

            /// <summary>
            /// Appends the serializer's own object, so later writes through objectSerializer change
            /// the stored item.
            /// </summary>
            public JsonSerializer addItem(JsonSerializer objectSerializer)
            {
                JSONObject textureObject = objectSerializer.myObject;
                myArray.Add(textureObject);
                return objectSerializer;
            }

            /// <summary>
            /// The item must be an object; any other node type fails the JSONObject cast.
            /// </summary>
            public JsonSerializer getItem(int index)
            {
                return new JsonSerializer((JSONObject)myArray[index]);
            }

            /// <summary>
            /// Removed item serializer
            /// </summary>
            public JsonSerializer removeItem(int index) {
                // Wraps the node that JSONArray.Remove returns, which must also be an object.
                return new JsonSerializer((JSONObject)myArray.Remove(index));
            }

            public JSONNode getNode(int index)
            {
                return myArray[index];
            }

            public int size()
            {
                return myArray.Count;
            }
        }
    }
}
