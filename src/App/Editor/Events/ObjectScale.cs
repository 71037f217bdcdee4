namespace App.Editor.Events
{
	/// <summary>
	/// The default scale and angles of an object type; placed objects store theirs relative to
	/// these.
	/// </summary>
	public class ObjectScale
	{
		public float originalScaleX = 1f;
		public float originalScaleY = 1f;
		public float zAngle;
		public float xZAngle;
	}
}
