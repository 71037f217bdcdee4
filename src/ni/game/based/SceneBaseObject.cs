/*
 * Base for a level scene: three display layers (background, grid, foreground), the text and comic
 * scenarios around the level, named dialogs, scripts and a list of custom properties. save and the
 * two load paths wrap serialize and _unSerializeImpl around a JSON file. Subclasses must assign
 * all three layers before saving, loading or adding elements, since those steps use them directly.
 */
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.Jobs;
using ni.manuscript;
using ni.serialization;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.str;
using ni.game.briefings;

namespace ni.game.based
{
	public  abstract  class  SceneBaseObject : BaseObject, ILevelObject
	{
		private           DisplayObject           myBackgroundLayer;
		private           DisplayObject           myGridgroundLayer;
		private           DisplayObject           myForegroundLayer;

		private           Briefing                myBriefing;
		private           Briefing                myAfterword;
		private           Comics                  myForewordComics;
		private           Comics                  myAfterwordComics;

		/// <summary>
		/// Keyed by the scenario's "name"; a later dialog with the same name replaces the earlier
		/// one.
		/// </summary>
		private readonly  Dictionary <string, Dialog> myDialogs = new Dictionary<string, Dialog>();
		protected readonly List<Manuscript>       myScripts = new List<Manuscript>();

		private           VariablesList           myPropertyValues;
		private           Str                     myPath;

		protected         SceneBaseObject() : base() {
		  // Set at construction so events reach child objects.
		  DispatchChildren = true;
		}

		public            DisplayObject    BackgroundLayer {get{return myBackgroundLayer;}set{myBackgroundLayer = value;}}
		public            DisplayObject   GridgroundLayer {get{return myGridgroundLayer;}set{myGridgroundLayer = value;}}
		public            DisplayObject    ForegroundLayer {get{return myForegroundLayer;}set{myForegroundLayer = value;}}

		public            DisplayObject getBackgroundLayer() {
		  return myBackgroundLayer;
		}
		public            DisplayObject getGridLayer() {
		  return myGridgroundLayer;
		}
		public            DisplayObject getForegroundLayer() {
		  return myForegroundLayer;
		}

		public            Briefing  getForeword()  {
		  return myBriefing;
		}
		public            void      setForeword(Briefing foreword)  {
		  myBriefing = foreword;
		}

		public            Briefing  getAfterword()  {
		  return myAfterword;
		}
		public            void      setAfterword(Briefing afterword)  {
		  myAfterword = afterword;
		}

		public            Dialog    getDialog(string name) {
		  if(myDialogs.ContainsKey(name) == true) {
		    return myDialogs[name];
		  }

		  return null;
		}

		/// <summary>
		/// Insert-or-replace: a duplicate name overwrites the stored dialog instead of throwing.
		/// </summary>
		private           void      addDialog(string dialogName, Dialog dialog) {
		  if(myDialogs.ContainsKey(dialogName) == false) {
		    myDialogs.Add(dialogName, dialog);
		  } else {
		    myDialogs[dialogName] = dialog;
		  }
		}
		public 	          Comics    getAfterwordComics()  {
		  return myAfterwordComics;
		}
		public            void      setAfterwordComics(Comics afterword)  {
		  myAfterwordComics = afterword;
		}

		public            Comics    getForewordComics()  {
		  return myForewordComics;
		}
		public            void      setForewordComics(Comics foreword)  {
		  myForewordComics = foreword;
		}

		public void addScript(Manuscript script) {
		  myScripts.Add(script);
		}

		/// <summary>
		/// Serializes the whole scene into a fresh JSON tree and writes its text to path, replacing
		/// the file content.
		/// </summary>
		public          		void		save(string path) {
		  JsonSerializer     serializer   = new JsonSerializer();
		  serialize(serializer);

		  TextFile file  = new TextFile(path);
		  file.writeAllContent(serializer.serialize());
		}

		public virtual		void		load(string path) {
		  loadFromFile(Str.create(path));
		}

		/// <summary>
		/// Records the path before parsing, so getPath reports it even if unSerialize fails.
		/// </summary>
		public						void		loadFromFile(Str path) {
		  myPath                      = path;
		  JsonSerializer serializer   = JsonSerializer.createFromTextFile(path, true);
		  unSerialize(serializer);
		}

		public            void    loadFromDirectFile(Str path) {
		  myPath                      = path;
		  JsonSerializer serializer   = JsonSerializer.create(path.String, false);
		  unSerialize(serializer);
		}

		public  Str  getPath() {return myPath;}

		public  virtual  void  prepareForEditor(int xSize, int ySize) {
		}

		/// <summary>
		/// Each element starts as a new SpriteObject at the origin of its layer; the three methods
		/// differ only in the layer.
		/// </summary>
		public  void  addBackgroundElement() {
		  SpriteObject  el  = createObject<SpriteObject>(null, true);
		  myBackgroundLayer.addChild(el);

		  el.TransformDataComponent.setPosition(UnityEngine.Vector3.zero);
		}
		public  void  addGridgroundElement() {
		  SpriteObject  el  = createObject<SpriteObject>(null, true);
		  myGridgroundLayer.addChild(el);

		  el.TransformDataComponent.setPosition(UnityEngine.Vector3.zero);
		}
		public  void  addForegroundElement() {
		  SpriteObject  el  = createObject<SpriteObject>(null, true);
		  myForegroundLayer.addChild(el);

		  el.TransformDataComponent.setPosition(UnityEngine.Vector3.zero);
		}


		public override void serialize(JsonSerializer serializer) {
		  // Properties are written only once something has created the list, so scenes without
		  // properties carry no "properties" key.
		  if(myPropertyValues != null) {
		    JsonSerializer    properties = serializer.addObject("properties");
		    myPropertyValues.serialize(properties);
		  }


		  JsonSerializer      background  = serializer.addObject("background");
		  myBackgroundLayer.serialize(background);

		  JsonSerializer      gridground  = serializer.addObject("gridground");
		  myGridgroundLayer.serialize(gridground);

		  JsonSerializer      foreground  = serializer.addObject("foreground");
		  myForegroundLayer.serialize(foreground);

			// The "scenarios" array is created only when at least one scenario item exists. Its
			// order is foreword, afterword, the two comics, dialogs and then scripts.
			if((myBriefing != null) || (myAfterword != null) || (myForewordComics != null) || (myAfterwordComics != null) || (myDialogs.Count > 0) || (myScripts.Count > 0)) {
			  JsonSerializer.Array scenarios    = serializer.addArray ("scenarios");
				if(myBriefing != null)       myBriefing.serialize(scenarios.addItem());
				if(myAfterword != null)     myAfterword.serialize(scenarios.addItem());
				// Comics alone also create the array, so a scene with only comics still saves
				// them.
				if(myForewordComics != null)     myForewordComics.serialize(scenarios.addItem());
				if(myAfterwordComics != null)     myAfterwordComics.serialize(scenarios.addItem());

				// Keys are copied to an array before looping so the dictionary is not enumerated
				// while items are written.
				string[] s = new string[myDialogs.Keys.Count];
				myDialogs.Keys.CopyTo(s, 0);

				for(int i=0; i<s.Length; i++)     myDialogs[s[i]].serialize(scenarios.addItem());


				for(int i=0; i<myScripts.Count; i++) {
				  Manuscript script = myScripts[i];
				  script.serialize(scenarios.addItem());
				}
			}
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) 
		{
		  JsonSerializer.Array scenarios    = serializer.getArray("scenarios");
		  if(scenarios != null) {
		  for(int q=0; q<scenarios.size(); q++) {
		    JsonSerializer node             = scenarios.getItem(q);
		    // Items are told apart by "name" first; any item with type "dialog" is also read as a
		    // dialog whatever its name. Anything else is handed to the script engine.
		    string   name                   = node.getString("name", string.Empty);
		    string   type                   = node.getString("type", string.Empty);
				if(name == "foreword")       {myBriefing        = new Briefing(null); myBriefing.unSerialize(node);}
				else if(name == "afterword") {myAfterword       = new Briefing(null); myAfterword.unSerialize(node);}
				else if(name == "forewordDialog" || name == "afterwordDialog" || type == "dialog") {
				  Dialog dialog                               = new Dialog(null);
				  dialog.unSerialize(node);
				  addDialog(name, dialog);
				} else if(name == "forewordComics")        {myForewordComics = new Comics(); myForewordComics.unSerialize(node);}
				else if(name == "afterwordComics")        {myAfterwordComics = new Comics(); myAfterwordComics.unSerialize(node);}
				else {
				  // In debug mode outside an editor, the ShowComicsAndDialogs setting can skip
				  // "dialog_" scripts so they are not kept.
				  if(AppConfig2.IsDebugMode() && 
				     !DebugConfig.getBool("ShowComicsAndDialogs", true) &&
				     GameContext.IsEditorRunning() == false && 
				     name.StartsWith("dialog_")) {
				    continue;
				  }
				  Manuscript script = ManuscriptEngine.loadScript(node);
				  // A script the engine cannot build comes back null and is dropped; the rest are
				  // appended to myScripts.
				  if(script != null) myScripts.Add(script);
				}
			}
			}

		  // Only a present "properties" object replaces the list; without one, the existing values
		  // are kept.
		  JsonSerializer            propertiesSerializer      = serializer.getObject("properties");
		  if(propertiesSerializer != null) {
		    myPropertyValues        = new VariablesList();
		    myPropertyValues.unSerialize(propertiesSerializer);
		  }

		  // The layers must already exist, because they load their own contents in place.
		  myBackgroundLayer.unSerialize(serializer.getObject("background"));
		  myGridgroundLayer.unSerialize(serializer.getObject("gridground"));
		  myForegroundLayer.unSerialize(serializer.getObject("foreground"));

		  // onCreated runs last, after the scenarios, properties and layers are in place.
		  if(callOnCreate)
		  onCreated();
		}

		/// <summary>
		/// Creates the list on first use. Whether a repeated key replaces the old value is up to
		/// VariablesList.addVariable.
		/// </summary>
		public void setPropertyValue(Str key, System.IComparable value) 
		{
		  if(myPropertyValues == null) {
		    myPropertyValues = new VariablesList();
		  }
		  
		  myPropertyValues.addVariable(new Variable(key, value));
		}

		/// <summary>
		/// Reading also creates an empty list, so a later serialize writes an empty "properties"
		/// object.
		/// </summary>
		public object getPropertyValue(Str key) 
		{
      if(myPropertyValues == null) {
        myPropertyValues = new VariablesList();
      }

		  return myPropertyValues.getVariableValue(key);
		}

		public  List<Variable>	getProperties() 
		{
      if(myPropertyValues == null) {
        myPropertyValues = new VariablesList();
      }
      
		  return myPropertyValues.getVariablesList();
		}
	}
}
