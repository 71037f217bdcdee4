using ni.events;
using ni.utils.str;

namespace Serialization.Values
{
	/// <summary>
	/// Asks for a voice line of the given role (A is the role name).
	/// </summary>
	public class VoiceEvent : AbstractEvent
	{
		public readonly Str A;

		public VoiceEvent(Str role)
		{
			A = role;
		}
	}
}
