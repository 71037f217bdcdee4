namespace ni.utils.calc
{
	/// <summary>
	/// Called when a variable watched by a condition changes; the argument is the (sub-)condition
	/// whose variable changed.
	/// </summary>
	public delegate void DelegateVarChanged(ICalcCondition condition);
}
