/// <summary>
/// The game's debug log: writes to the Unity console while GameConstants.DEBUG_MANAGER_WORK is on.
/// </summary>
public static class DebugManager
{
    public static void Log(string message)
    {
        if (GameConstants.DEBUG_MANAGER_WORK)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
