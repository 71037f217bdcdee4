using ni.serialization;
using UnityEngine;

namespace ni.manuscript.expressions.functions
{
	/// <summary>
	/// Script function "library": runs a copy of the script "name" (a level sub-script or an
	/// engine library script, see ManuscriptEngine.getScript) to its end.
	/// </summary>
	public class CallLibraryScript : BinaryFunctionExpression
	{
		private string myScriptName = string.Empty;
		private Manuscript myScript;

		public CallLibraryScript()
			: base("library")
		{
		}

		public string getScriptName()
		{
			return myScriptName;
		}

		public override IManuscriptExpression create()
		{
			return new CallLibraryScript();
		}

		public override IManuscriptExpression clone()
		{
			CallLibraryScript expression = (CallLibraryScript)base.clone();
			expression.myScriptName = myScriptName;
			return expression;
		}

		public override void serialize(JsonSerializer json)
		{
			base.serialize(json);
			json.add("name", myScriptName);
		}

		public override void unSerialize(JsonSerializer json)
		{
			base.unSerialize(json);
			myScriptName = json.getString("name", string.Empty);
		}

		/// <summary>
		/// An unknown script is reported and skipped.
		/// </summary>
		public override bool execute(Manuscript script, float deltaTime)
		{
			if (myScript == null)
			{
				myScript = ManuscriptEngine.getScript(myScriptName);
				if (myScript == null)
				{
					Debug.LogError("Script \"" + myScriptName + "\" not found");
					return true;
				}
			}
			myScript.execute(deltaTime);
			if (!myScript.isMarkedToRemove())
			{
				return false;
			}
			Manuscript finished = myScript;
			myScript = null;
			finished.completed();
			return true;
		}
	}
}
