namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Describes a condition on the game state that will be evaluated for a
    /// specified card state to determine the card VALUE.
	/// </summary>
	public abstract class AICardCondition : AICondition
	{
		/// <summary>
		/// Weight is passed on to AICondition and stays fixed after construction.
		/// </summary>
		public AICardCondition(int weight)
            : base(weight)
        {
		}

		/// <summary>
		/// Evaluates the condition & updates a score
		/// </summary>
		/// <param name="state">a non null dynamic reprenstation of the game state</param>
        /// <returns>The execution score</returns>
        public abstract int Evaluate(AIGameState state, ECharacter executioner);
	}
}
