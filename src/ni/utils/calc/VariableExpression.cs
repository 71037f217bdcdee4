namespace ni.utils.calc
{
	/// <summary>
	/// A leaf expression: the variable itself, read when the expression is calculated.
	/// </summary>
	public class VariableExpression : ICalcVarExpression
	{
		private readonly CalcVarBase myVariable;

		public VariableExpression(CalcVarBase variable)
		{
			myVariable = variable;
		}

		public CalcVarBase calculate()
		{
			return myVariable;
		}
	}
}
