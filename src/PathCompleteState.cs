/// <summary>
/// Four path states, with NotCalculated at 0 as the default, then Error, Complete and Partial.
/// </summary>
public enum PathCompleteState
{
    NotCalculated,
    Error,
    Complete,
    Partial
}
