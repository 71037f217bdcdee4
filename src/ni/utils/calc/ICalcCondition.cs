using System;
using ni.serialization;

namespace ni.utils.calc
{
	/// <summary>
	/// A condition over game variables, built by CalcConditionFabric from its "op".
	/// </summary>
	public interface ICalcCondition
	{
		void startListen(DelegateVarChanged onChanged);

		void stopListen();

		bool check();

		string getOp();

		/// <summary>
		/// The value the variable is compared with; null for a group.
		/// </summary>
		IComparable getValue();

		/// <summary>
		/// The compared variable; null for a group.
		/// </summary>
		CalcVarBase getCalcVar();

		/// <summary>
		/// The index-th condition of a group; a single comparison is its own sub-condition 0.
		/// </summary>
		ICalcCondition getSubCondition(int index);

		void serialize(JsonSerializer serializer);

		void unSerialize(JsonSerializer serializer);
	}
}
