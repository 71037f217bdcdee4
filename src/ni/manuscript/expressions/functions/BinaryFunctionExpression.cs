using ni.serialization;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Base of the script functions: a named command whose step either finishes or has to run
	/// again next frame.
	/// </summary>
	public abstract class BinaryFunctionExpression : IManuscriptExpression
	{
		private readonly string myName;

		protected BinaryFunctionExpression(string name)
		{
			myName = name;
		}

		public string getName()
		{
			return myName;
		}

		public abstract IManuscriptExpression create();

		/// <summary>
		/// Derived commands copy their own settings onto this fresh instance.
		/// </summary>
		public virtual IManuscriptExpression clone()
		{
			return create();
		}

		public abstract bool execute(Manuscript script, float deltaTime);

		public virtual void serialize(JsonSerializer json)
		{
			json.add("function", myName);
		}

		/// <summary>
		/// The function name itself is read by the script; a plain function has no other keys.
		/// </summary>
		public virtual void unSerialize(JsonSerializer json)
		{
		}
	}
}
