/// <summary>
/// Campaign sections by index, starting with the tutorial at 0.
/// </summary>
public enum CampaignSection
{
    TUTORIAL = 0,
    SCOUTING,
    COMPLITE
}
