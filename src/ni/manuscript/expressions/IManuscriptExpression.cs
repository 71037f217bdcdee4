using ni.serialization;

namespace ni.manuscript.expressions
{
	/// <summary>
	/// One command of a Manuscript, registered by its function name.
	/// </summary>
	public interface IManuscriptExpression
	{
		string getName();

		/// <summary>
		/// A new, empty command of the same kind.
		/// </summary>
		IManuscriptExpression create();

		IManuscriptExpression clone();

		/// <summary>
		/// Runs one step; true when the command is done and the script may go on.
		/// </summary>
		bool execute(Manuscript script, float deltaTime);

		void serialize(JsonSerializer json);

		void unSerialize(JsonSerializer json);
	}
}
