using Alignments;
using App.Editor.Events;
using ni.game.based;
using ni.serialization;

namespace ni.animation.mesh
{
	/// <summary>
	/// An action a key frame runs on its part when the frame is reached: play, stop, or show or
	/// hide it. In JSON each is an object whose "command" names it.
	/// </summary>
	public abstract class KeyFrameCommand
	{
		public abstract string getName();

		public abstract void doCommand(MeshAnimator animator, BaseObject part);

		public virtual void serialize(JsonSerializer serializer)
		{
			serializer.add("command", getName());
		}

		/// <summary>
		/// The command an item of a "commands" array describes, or null for an unknown name.
		/// </summary>
		public static KeyFrameCommand create(JsonSerializer item)
		{
			string name = item.getString("command");
			if (name == PlayCommand.NAME)
			{
				return new PlayCommand();
			}
			if (name == StopCommand.NAME)
			{
				return new StopCommand();
			}
			if (name == VisibleCommand.NAME)
			{
				return new VisibleCommand(item.getBool("visible", true));
			}
			return null;
		}

		/// <summary>
		/// The commands of the array under key; an empty list when there is none. Unknown command
		/// names are skipped.
		/// </summary>
		public static ActionList<KeyFrameCommand> loadCommandsFromJson(JsonSerializer serializer, string key)
		{
			ActionList<KeyFrameCommand> commands = new ActionList<KeyFrameCommand>(8);
			JsonSerializer.Array array = serializer.getArray(key);
			if (array == null)
			{
				return commands;
			}
			for (int i = 0; i < array.size(); i++)
			{
				KeyFrameCommand command = create(array.getItem(i));
				if (command != null)
				{
					commands.Add(command);
				}
			}
			return commands;
		}

		public static void doCommands(MeshAnimator animator, BaseObject part, ActionList<KeyFrameCommand> commands)
		{
			if (part == null || commands == null)
			{
				return;
			}
			for (int i = 0; i < commands.GetCount(); i++)
			{
				commands.GetAt(i).doCommand(animator, part);
			}
		}

		protected static StopHandlerComponent getStopHandler(BaseObject part)
		{
			return part.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
		}
	}
}
