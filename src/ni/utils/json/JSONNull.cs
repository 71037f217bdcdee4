using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// The JSON null literal. Its Value is null, and it casts to a null string.
	/// </summary>
	public class JSONNull : JSONNode
	{
		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append("null");
		}
	}
}
