namespace ni.utils.calc
{
	/// <summary>
	/// A prepared change of a variable, applied by commit.
	/// </summary>
	public abstract class CalcVarOperation
	{
		public abstract void commit();

		/// <summary>
		/// Writes the value of an expression into a target variable.
		/// </summary>
		public class Set : CalcVarOperation
		{
			private readonly CalcVarBase myTarget;
			private readonly ICalcVarExpression myExpression;

			public Set(CalcVarBase target, ICalcVarExpression expression)
			{
				myTarget = target;
				myExpression = expression;
			}

			public override void commit()
			{
				myTarget.setValue(myExpression.calculate().getValue());
			}
		}
	}
}
