/// <summary>
/// AutomaticLowLoad (-1) and AutomaticHighLoad (-2) sit below None (0), and One through Eight map
/// to 1 through 8.
/// </summary>
public enum ThreadCount
{
    AutomaticLowLoad = -1,
    AutomaticHighLoad = -2,
    None = 0,
    One,
    Two,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight
}
