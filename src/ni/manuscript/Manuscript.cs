using System.Collections.Generic;
using App.Jobs;
using ni.manuscript.expressions;
using ni.manuscript.expressions.functions;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.manuscript
{
	/// <summary>
	/// A script: a list of commands run one after another, each until it reports that it is done.
	/// Form: {"name": "...", "type": "tutorial", "autorun": true, "commands": [{"function":
	/// "openTutorialBox", "text": "%hint1%"}, {"function": "waitForClick"}, ...]}. Each command
	/// is built by the factory registered under its "function" and reads its own keys.
	/// </summary>
	public class Manuscript
	{
		public delegate void AfterCommandExecuteDelegate(Manuscript script, IManuscriptExpression command);

		/// <summary>
		/// The engine library script that ends a tutorial; see getLibraryEndTutorialCommandFirstIndex.
		/// </summary>
		private const string END_TUTORIAL_SCRIPT = "endTutorial";

		private static readonly Dictionary<string, IManuscriptExpression> ourFactories = new Dictionary<string, IManuscriptExpression>();

		private readonly string myName;
		private Str myType = Str.Empty;
		private bool myIsAutorun = true;
		private readonly List<IManuscriptExpression> myCommands = new List<IManuscriptExpression>();
		private int myCurrentCommand;
		private bool myIsMarkedToRemove;
		private readonly List<Callback> myCompletedListeners = new List<Callback>();
		private readonly List<AfterCommandExecuteDelegate> myAfterCommandExecuteDelegates = new List<AfterCommandExecuteDelegate>();

		static Manuscript()
		{
			addFactoryClass(new OpenTutorialBox());
			addFactoryClass(new WaitForClick());
			addFactoryClass(new WaitForAction());
			addFactoryClass(new WaitForClickOnEntity());
			addFactoryClass(new DarkenAllObjects());
			addFactoryClass(new RemoveDarkenAllObjects());
			addFactoryClass(new CloseFogScreen());
			addFactoryClass(new RunAction());
			addFactoryClass(new CallLibraryScript());
		}

		public Manuscript(string name)
		{
			myName = name;
		}

		/// <summary>
		/// Registers a command under its function name; a later one with the same name replaces it.
		/// </summary>
		public static void addFactoryClass(IManuscriptExpression expression)
		{
			ourFactories[expression.getName()] = expression;
		}

		public string getName()
		{
			return myName;
		}

		public Str getType()
		{
			return myType;
		}

		public void setType(Str type)
		{
			myType = type;
		}

		public bool isAutorun()
		{
			return myIsAutorun;
		}

		public int getCurrentCommand()
		{
			return myCurrentCommand;
		}

		/// <summary>
		/// Called from an after-command delegate, the script goes on with the command after index.
		/// </summary>
		public void setCurrentCommand(int index)
		{
			myCurrentCommand = index;
		}

		/// <summary>
		/// Stops the script; the engine removes it on its next update.
		/// </summary>
		public void endOfScript()
		{
			myIsMarkedToRemove = true;
			myCurrentCommand = myCommands.Count;
		}

		public bool isMarkedToRemove()
		{
			return myIsMarkedToRemove;
		}

		public void addCompletedListener(Callback listener)
		{
			myCompletedListeners.Add(listener);
		}

		/// <summary>
		/// Tells the completed listeners; the engine calls it as the script leaves.
		/// </summary>
		public void completed()
		{
			Callback[] listeners = myCompletedListeners.ToArray();
			myCompletedListeners.Clear();
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i]();
			}
		}

		public void addAfterCommandExecuteDelegate(AfterCommandExecuteDelegate afterCommandExecute)
		{
			myAfterCommandExecuteDelegates.Add(afterCommandExecute);
		}

		/// <summary>
		/// Index of the first command that runs the library script "endTutorial", or -1.
		/// </summary>
		public int getLibraryEndTutorialCommandFirstIndex()
		{
			for (int i = 0; i < myCommands.Count; i++)
			{
				CallLibraryScript call = myCommands[i] as CallLibraryScript;
				if (call != null && call.getScriptName() == END_TUTORIAL_SCRIPT)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Runs commands from the current one on, in this frame, until one has to wait. After each
		/// finished command the after-command delegates run, then the next command is taken.
		/// Past the last command the script marks itself for removal.
		/// </summary>
		public void execute(float deltaTime)
		{
			while (!myIsMarkedToRemove && myCurrentCommand < myCommands.Count)
			{
				IManuscriptExpression command = myCommands[myCurrentCommand];
				if (!command.execute(this, deltaTime))
				{
					return;
				}
				for (int i = 0; i < myAfterCommandExecuteDelegates.Count; i++)
				{
					myAfterCommandExecuteDelegates[i](this, command);
				}
				if (myIsMarkedToRemove)
				{
					return;
				}
				myCurrentCommand++;
			}
			myIsMarkedToRemove = true;
		}

		/// <summary>
		/// A fresh copy at its first command, without listeners.
		/// </summary>
		public Manuscript clone()
		{
			Manuscript copy = new Manuscript(myName);
			copy.myType = myType;
			copy.myIsAutorun = myIsAutorun;
			for (int i = 0; i < myCommands.Count; i++)
			{
				copy.myCommands.Add(myCommands[i].clone());
			}
			return copy;
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("name", myName);
			if (!Str.isNullOrEmpty(myType))
			{
				serializer.add("type", myType);
			}
			serializer.add("autorun", myIsAutorun);
			JsonSerializer.Array commands = serializer.addArray("commands");
			for (int i = 0; i < myCommands.Count; i++)
			{
				myCommands[i].serialize(commands.addItem());
			}
		}

		/// <summary>
		/// A command whose function has no factory is reported and left out.
		/// </summary>
		public void unSerialize(JsonSerializer serializer)
		{
			myType = serializer.getStr("type", Str.Empty);
			myIsAutorun = serializer.getBool("autorun", true);
			myCommands.Clear();
			myCurrentCommand = 0;
			myIsMarkedToRemove = false;

			JsonSerializer.Array commands = serializer.getArray("commands");
			if (commands == null)
			{
				return;
			}
			for (int i = 0; i < commands.size(); i++)
			{
				JsonSerializer commandSerializer = commands.getItem(i);
				string function = commandSerializer.getString("function", string.Empty);
				IManuscriptExpression factory;
				if (!ourFactories.TryGetValue(function, out factory))
				{
					Debug.LogError("Script \"" + myName + "\": unknown function \"" + function + "\"");
					continue;
				}
				IManuscriptExpression command = factory.create();
				command.unSerialize(commandSerializer);
				myCommands.Add(command);
			}
		}
	}
}
