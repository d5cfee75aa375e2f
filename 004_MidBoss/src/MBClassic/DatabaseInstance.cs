namespace MidBoss.MBClassic
{
    /// <summary>
    /// State of the classic save database shared across the program; Program sets Quitting as it exits.
    /// </summary>
    public static class DatabaseInstance
    {
        public static bool Quitting { get; set; }
    }
}
