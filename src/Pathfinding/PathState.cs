/// <summary>
/// Five path states, from Created (0) through Returned (4), in declared order.
/// </summary>
public enum PathState
{
    Created,
    PathQueue,
    Processing,
    ReturnQueue,
    Returned
}
