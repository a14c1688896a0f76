/*
 * Compares a live game value with a target value through a delegate chosen from a
 * ConditionOperator. Both values come from getters called on every evaluation, and setting the
 * operator rebuilds the evaluator.
 */
using System;

namespace MIVEFEN.Rater.Controller
{
    public class Condition<T> : ICondition where T : struct, IComparable<T>
    {
        public Func<T> targetValueGetter;
        public Func<T> gameValueGetter;

        ConditionOperator comparisonOperator;
        /// <summary>
        /// Built by CreateEvaluator; IsSatisfied only invokes it.
        /// </summary>
        Func<bool> conditionEvaluator;

        public Condition(Func<T> targetValueGetter, Func<T> gameValueGetter, ConditionOperator comparisonOperator)
        {
            this.targetValueGetter = targetValueGetter;
            this.gameValueGetter = gameValueGetter;
            this.comparisonOperator = comparisonOperator;
            CreateEvaluator();
        }

        public ConditionOperator ComparisonOperator
        {
            get { return comparisonOperator; }
            set
            {
                comparisonOperator = value;
                CreateEvaluator();
            }
        }

        void CreateEvaluator()
        {
            // Each case compares the game value with the target. For GEqualThan, a game value of 2
            // and a target of 3 give 2.CompareTo(3) = -1, so the condition is not satisfied.
            switch (comparisonOperator)
            {
                case ConditionOperator.Equal:
                    // For bool, false sorts before true, so under GEqualThan a false target is
                    // satisfied by either game value.
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) == 0;
                    break;
                case ConditionOperator.NotEqual:
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) != 0;
                    break;
                case ConditionOperator.LessThan:
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) < 0;
                    break;
                case ConditionOperator.LEqualThan:
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) <= 0;
                    break;
                case ConditionOperator.GreaterThan:
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) > 0;
                    break;
                case ConditionOperator.GEqualThan:
                    conditionEvaluator = () => gameValueGetter().CompareTo(targetValueGetter()) >= 0;
                    break;
            }
        }

        public bool IsSatisfied()
        {
            return conditionEvaluator();
        }

        public string GetDebugString()
        {
            // Example output: "5 [GEqualThan] 3 = True"; a null getter prints as "null" in its
            // slot.
            return (gameValueGetter == null ? "null" : gameValueGetter().ToString()) + " [" + comparisonOperator + "] " + (targetValueGetter == null ? "null" : targetValueGetter().ToString()) + " = " + IsSatisfied();
        }
    }
}
