namespace game {
    /// <summary>
    /// Values of ProfileData.pg_gameState; a saved RUNNING board is restored on the next start.
    /// </summary>
    internal enum GAME_STATES {
        NONE,
        RUNNING,
        ENDED
    }
}
