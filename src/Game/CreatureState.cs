namespace Game
{
    /// <summary>
    /// What a creature is doing: walking its path, pushed back, fading out or gone.
    /// </summary>
    public enum CreatureState
    {
        WALKING, KNOCKBACKED, DYING, DEAD
    }
}
