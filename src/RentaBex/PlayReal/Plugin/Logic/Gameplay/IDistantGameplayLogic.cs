namespace RentaBex.PlayReal.Plugin.Logic.Gameplay
{
    using com.zenmerix.async;
    using RentaBex.PlayReal.Plugin.Domain.Players;
    using RentaBex.PlayReal.Plugin.Domain.GameState;
    using RentaBex.PlayReal.Plugin.Domain.Message;

    /// <summary>
    /// Interface of any gameplay logic that will be used in distant game mode.
    /// </summary>
    public interface IDistantGameplayLogic<T, U> : IGameplayLogic<T> where T : GameStateBase where U : IMessage
    {
        /// <summary>
        /// Typed with the same T and U as this logic, so the component handles the same game state
        /// and message types.
        /// </summary>
        DistantGameplayComponent<T, U> DistantGameplayComponent { get; set; }

        /// <summary>
        /// Use this method to set the gamestate's game outcome properly.
        /// Put in place the proper behaviours when the game is
        /// [treated as] over.
        /// Use this method instead of directly creating a GameOutcome
        /// object and settings it manually into the GameState
        /// </summary>
        void SetGameOver();

        /// <summary>
        /// Processes a received message.
        /// </summary>
        void MessageReceived(U message);

        void RefreshGameStatus();

        /// <summary>
        /// [Notification of the new presences of the multiplayer game]
        /// Can be either a presence or an absence
        /// </summary>
        void PlayerPresenceUpdated();

        void GameAborted(GameAbortedRequest gameAbortedRequest);

        /// <summary>
        /// [Notification of leaving game] -> Called, if the [current] player was already playing and the game was ongoing
        /// Can be a local quit by timeout or a distant quit by timeout
        /// </summary>
        void LocalPlayerQuitGame(IPlayerSeat playerSeat, PlayerTimeoutRequest.PlayerStatus playerStatus);

        /// <summary>
        /// Same parameters as LocalPlayerQuitGame, so a timeout request's status can be passed to
        /// either method.
        /// </summary>
        void OtherPlayerQuitGame(IPlayerSeat playerSeat, PlayerTimeoutRequest.PlayerStatus status);

        /// <summary>
        /// Takes a DistantPlayerSeat rather than an IPlayerSeat, so only distant seats can be
        /// passed in.
        /// </summary>
        void PlayerJoinGame(DistantPlayerSeat distantPlayerSeat);
    }
}
