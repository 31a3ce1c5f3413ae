/// <summary>
/// Two connection events: CONNECT_SUCCESS at 0 and SERVER_DISCONNECT at 1.
/// </summary>
public enum NetworkEvent
{
    CONNECT_SUCCESS,
    SERVER_DISCONNECT
}
