namespace MIVEFEN.Rater.Controller
{
	/// <summary>
	/// For evaluating comparative expressions.
	/// </summary>
	public enum ConditionOperator
	{
		Equal,
		NotEqual,
		LessThan,
		LEqualThan,
		GreaterThan,
		GEqualThan
	}

	/// <summary>
	/// Interface for things that can be represented as true or false.
	/// </summary>
	public interface ICondition
	{
		/// <summary>
		/// Tells whether the condition is satisfied.
		/// </summary>
		/// <returns>True if the condition is satisfied.</returns>
		bool IsSatisfied();

		/// <summary>
		/// String description of the condition.
		/// </summary>
		/// <returns>The debug string.</returns>
		string GetDebugString();
	}
}
