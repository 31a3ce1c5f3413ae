namespace Tutorial
{
    /// <summary> The quality a battle quest asks for (index of the quest icon). </summary>
    public enum CompliteType
    {
        ANY = 0
    }
}
