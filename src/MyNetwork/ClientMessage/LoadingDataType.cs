/*
 * Declares LoadingDataType with one member, SECTION_PROGRESS, whose value is 0.
 */
namespace MyNetwork.ClientMessage
{
    public enum LoadingDataType
    {
        SECTION_PROGRESS
    }
}
