namespace ni.utils.calc
{
	/// <summary>
	/// An expression over calc variables; calculate evaluates it and returns the variable that
	/// holds the result.
	/// </summary>
	public interface ICalcVarExpression
	{
		CalcVarBase calculate();
	}
}
