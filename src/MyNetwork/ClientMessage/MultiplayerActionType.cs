/*
 * Three action values: BEGIN 0, CANCEL 1 and SUCCESS_FOUND 2.
 */
namespace MyNetwork.ClientMessage
{
    public enum MultiplayerActionType
    {
        BEGIN,
        CANCEL,
        SUCCESS_FOUND
    }
}
