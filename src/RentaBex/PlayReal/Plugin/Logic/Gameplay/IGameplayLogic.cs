namespace RentaBex.PlayReal.Plugin.Logic.Gameplay
{
	using System.Collections.Generic;
	using Domain.Players;
	using Domain.GameState;
	using com.zenmerix.async;
	using Engine;
	
	/// <summary>
	/// T is bound to GameStateBase, so GameState gives each implementation its concrete state type
	/// without casts.
	/// </summary>
	public interface IGameplayLogic<T> where T : GameStateBase
	{
		T GameState { get; set; }

		IGameEngine GameEngine { get; set; }

	    IPlayerSeat CurrentPlayer { get; set; }

	    /// <summary>
	    /// Both the list and the property can be changed from outside, so seats may be edited or
	    /// replaced.
	    /// </summary>
	    List<IPlayerSeat> PlayersSeats { get; set; }

        /// <summary>
		/// Processes the action request.
		/// </summary>
		void ActionRequiredRequest(ActionRequiredRequest request);
		
		/// <summary>
		/// Processes the player time out request.
		/// </summary>
		void PlayerTimeOutRequest(PlayerTimeoutRequest request);

	    /// <summary>
	    /// Updates the next player.
	    /// </summary>
	    /// <param name="canPlayAI">If set to <c>true</c> can play AI.</param>
	    void UpdateNextPlayer(bool canPlayAI = false);

	    /// <summary>
	    /// Sets the game outcome.
	    /// </summary>
	    void SetGameOutcome(bool saveGameLocally);

        /// <summary>
        /// Determines whether the current GameState is over or has an gameOutcome set, to stop the behaviour.
        /// </summary>
        /// <returns><c>true</c> if this instance is game over or game has gameOutcome otherwise, <c>false</c>.</returns>
        bool IsGameOverOrGameOutcome();

	}
}
