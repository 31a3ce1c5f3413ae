/*
 * Results begin with NONE 0 and SUCCESS 1, and the three WRONG_ values take 2 to 4.
 */
namespace MyNetwork.ServerMessage
{
    public enum AuthenticationResult
    {
        NONE,
        SUCCESS,
        WRONG_DATA,
        WRONG_AUTH_TYPE,
        WRONG_CLIENT_VERSION
    }
}
