namespace ni.utils.calc
{
	/// <summary>
	/// Adds the right operand to the left one; the sum is written to the result variable, which
	/// takes it in its own type.
	/// </summary>
	public class AddExpression : ICalcVarExpression
	{
		private readonly CalcVarBase myResult;
		private readonly ICalcVarExpression myLeft;
		private readonly ICalcVarExpression myRight;

		public AddExpression(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
		{
			myResult = result;
			myLeft = left;
			myRight = right;
		}

		public CalcVarBase calculate()
		{
			myResult.setValue(myLeft.calculate().asFloat() + myRight.calculate().asFloat());
			return myResult;
		}
	}
}
