namespace ni.utils
{
	/// <summary>
	/// The material state a display object hands to setMaterialSettings; no caller reads a field
	/// of it yet.
	/// </summary>
	public class MaterialSettings
	{
	}
}
