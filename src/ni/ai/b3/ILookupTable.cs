using ni.utils.str;

namespace ni.ai.b3
{
	/// <summary>
	/// Named behaviour trees, looked up by key.
	/// </summary>
	public interface ILookupTable
	{
		Node get(Str key);
	}
}
