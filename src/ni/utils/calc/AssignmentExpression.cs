namespace ni.utils.calc
{
	/// <summary>
	/// Copies the value of the right operand into the result variable.
	/// </summary>
	public class AssignmentExpression : ICalcVarExpression
	{
		private readonly CalcVarBase myResult;
		private readonly ICalcVarExpression myRight;

		public AssignmentExpression(CalcVarBase result, ICalcVarExpression right)
		{
			myResult = result;
			myRight = right;
		}

		public CalcVarBase calculate()
		{
			myResult.setValue(myRight.calculate().getValue());
			return myResult;
		}
	}
}
