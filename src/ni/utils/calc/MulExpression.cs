namespace ni.utils.calc
{
	/// <summary>
	/// Multiplies the left operand by the right one; the product is written to the result variable, which
	/// takes it in its own type.
	/// </summary>
	public class MulExpression : ICalcVarExpression
	{
		private readonly CalcVarBase myResult;
		private readonly ICalcVarExpression myLeft;
		private readonly ICalcVarExpression myRight;

		public MulExpression(CalcVarBase result, ICalcVarExpression left, ICalcVarExpression right)
		{
			myResult = result;
			myLeft = left;
			myRight = right;
		}

		public CalcVarBase calculate()
		{
			myResult.setValue(myLeft.calculate().asFloat() * myRight.calculate().asFloat());
			return myResult;
		}
	}
}
