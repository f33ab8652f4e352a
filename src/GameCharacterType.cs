namespace IdleDefense
{
    /// <summary>
    /// The side a character fights for.
    /// </summary>
    public enum GameCharacterType
    {
        ALLIES,
        ENEMY
    }
}
