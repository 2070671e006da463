namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Describes a condition on an action type that increases a score value ( NB. typically something that
    /// will determine a probability to execute an action ), without asertaining that the action is valide.
    /// 
    /// Take care : in its usual acception, the word 'condition' means that an action will not be executed
    /// if the condition is not validated. Here the condition increases a score, but no ruling is done
    /// regarding the actual execution
	/// </summary>
	public abstract class AIActionCondition<T> : AICondition
	{
        /// <summary>
        /// Weight given at construction sets this condition's share of the action score.
        /// </summary>
        public AIActionCondition(int weight)
            : base(weight)
        {
        }

        /// <summary>
		/// Evaluates the condition & updates a score
		/// </summary>
		/// <param name="state">a non null dynamic reprenstation of the game state</param>
		/// <param name="target">A card discribing the action to be executed</param>
        /// <returns>The execution score</returns>
        public abstract int Evaluate(AIGameState state, ECharacter executor, T target);
	}
}
