namespace ni.utils.calc
{
	/// <summary>
	/// Subtracts the right operand from the left one; the difference is written to the result variable, which
	/// takes it in its own type.
	/// </summary>
	public class MinusExpression : ICalcVarExpression
	{
		private readonly CalcVarBase myResult;
		private readonly ICalcVarExpression myLeft;
		private readonly ICalcVarExpression myRight;

		public MinusExpression(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
		{
			myResult = result;
			myLeft = left;
			myRight = right;
		}

		public CalcVarBase calculate()
		{
			myResult.setValue(myLeft.calculate().asFloat() - myRight.calculate().asFloat());
			return myResult;
		}
	}
}
