/*
 * Fixed battle tuning values for shooting, level-up timers, reserved IDs and rune costs.
 */
namespace Battle
{
    public class BattleConstants
    {
        public const float SHOOT_COST_RATIO = 0.7f;
        public const float RECOVERY_SHOOT_TIME = 0.7f;
        public const float DEFENCIVE_CIRCLE_ELLIPTICITY = 0.7f;
        /// <summary>
        /// Unlike the others, this is a mutable static array, so its five entries can change at
        /// runtime.
        /// </summary>
        public static float[] LEVEL_UP_TIMERS = { 10f, 6f, 8f, 10f, 12f };

        public const byte TD_END_POINT_ID = 100;
        public const byte BATTLE_VIEWER_ID = 100;

        public const float RUNE_PRICE = 20f;
        public const float RUNE_PROGRESS_TIME = 15f;
        public const float RUNE_PROGRESS_PRICE_SEC = 0.75f;
    }
}
