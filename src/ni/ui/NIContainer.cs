using ni.game.based;
using ni.serialization;

namespace ni.ui
{
	/// <summary>
	/// A display object that only groups and places other objects: layout containers built in
	/// code and the groups of window files (transform and window size are read from the file).
	/// </summary>
	public class NIContainer : DisplayObject
	{
		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			serializeTransformData(serializer);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			unSerializeTransformData(serializer);
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
