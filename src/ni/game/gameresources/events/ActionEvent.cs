using ni.events;

namespace ni.game.gameresources.events
{
	/// <summary>
	/// A named action ("buttonClick:Any", "gameplay:started", ...) with the object that raised it,
	/// if any.
	/// </summary>
	public class ActionEvent : AbstractEvent
	{
		public readonly string ACTION;
		public readonly object mySender;

		public ActionEvent(string name, object sender = null)
		{
			ACTION = name;
			mySender = sender;
		}
	}
}
