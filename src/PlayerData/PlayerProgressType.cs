/*
 * Three progress kinds: EXP_PROGRESS 0, CAMPAIGN_PROGRESS 1 and INVENTORY_PROGRESS 2.
 */
namespace PlayerData
{
    public enum PlayerProgressType
    {
        EXP_PROGRESS,
        CAMPAIGN_PROGRESS,
        INVENTORY_PROGRESS
    }
}
