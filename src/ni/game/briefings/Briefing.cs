using System.Collections.Generic;
using App.Jobs;
using ni.events;
using ni.serialization;

namespace ni.game.briefings
{
	/// <summary>
	/// The "foreword" or "afterword" story of a scene: its name and frames, kept with the scene
	/// and written back when it is saved.
	/// </summary>
	public class Briefing : DestroyGuard
	{
		private string myName = string.Empty;
		private readonly List<DialogFrame> myFrames = new List<DialogFrame>();

		public Briefing(HookHandler destroyHandler = null) : base(destroyHandler)
		{
		}

		public void serialize(JsonSerializer serializer)
		{
			serializer.add("name", myName);
			JsonSerializer.Array frames = serializer.addArray("frames");
			for (int i = 0; i < myFrames.Count; i++)
			{
				myFrames[i].serialize(frames.addItem());
			}
		}

		public void unSerialize(JsonSerializer serializer)
		{
			myName = serializer.getString("name", string.Empty);
			myFrames.Clear();
			JsonSerializer.Array frames = serializer.getArray("frames");
			if (frames == null)
			{
				return;
			}
			for (int i = 0; i < frames.size(); i++)
			{
				DialogFrame frame = new DialogFrame();
				frame.unSerialize(frames.getItem(i));
				myFrames.Add(frame);
			}
		}
	}
}
