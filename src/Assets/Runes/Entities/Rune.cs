/*
 * Holds rune data for battle. EmergencyRune reads a rune's player, id, level, 2D position and
 * alive time from a big-endian packet. Rune carries a type and level and writes them as four
 * bytes. RuneValues maps a type and level to a per-level effect value and fetches localized
 * descriptions. Levels are clamped to 0..5 throughout, which matches the six entries in each
 * effect table.
 */
using UnityEngine;
using Utils;

namespace Battle.Runes
{
    public class EmergencyRune : IDeserializeFromByteArray
    {

        public byte playerID;
        public byte runeID;
        public byte level;
        public Vector3 position;
        public float aliveTime;

        public void wrap(byte[] packet)
        {
            // Fields must be read in packet order: three bytes, then three floats (x, y, alive
            // time); the position's z stays 0.
            BigEndianByteBuffer buffer = new BigEndianByteBuffer(packet);
            playerID = buffer.ReadByte();
            runeID = buffer.ReadByte();
            level = buffer.ReadByte();
            float x = buffer.ReadFloat();
            float y = buffer.ReadFloat();
            position = new Vector3(x, y);
            aliveTime = buffer.ReadFloat();
        }


       
    }

    public class Rune : ISerializeToByteArray
    {
        public const int MAX_LEVEL = 5;
        public RuneType runeType;
        public int level;

        public Rune(RuneType type, int level)
        {
            runeType = type;
            this.level = Mathf.Clamp(level, 0, Rune.MAX_LEVEL);
        }
        /// <summary>
        /// The type is checked only against the number of RuneType names, so with N names any byte
        /// of N or above becomes UNKNOWN.
        /// </summary>
        public Rune(byte type, byte level)
        {
            int len = System.Enum.GetNames(typeof(RuneType)).Length;
            if (type < 0 || type >= len)
                runeType = RuneType.UNKNOWN;
            else
                runeType = (RuneType)type;

            this.level = Mathf.Clamp(level, 0, Rune.MAX_LEVEL);
        }

        public byte[] toByteArray()
        {
            // Layout is two fixed bytes, 0 and 2, followed by the type and the level, one byte
            // each.
            return new byte[] { 0, 2, (byte)runeType, (byte)level };
        }
    }


    public class RuneValues
    {
        private static int MAX_LEVEL = 5;

        private static float[] PROTECT_RUNE_EFFECT = { 0.5f, 1f, 1.8f, 3f, 4.5f, 8f };
        private static float[] REGENERATION_RUNE_EFFECT = { 0.3f, 0.45f, 0.7f, 1.1f, 1.5f, 3 };
        private static float[] ATTACK_DAMAGE_EFFECTS = { 0.5f, 1f, 1.8f, 3f, 4.5f, 8f };
        private static float[] ATTACK_SPEED_EFFECTS = { 0.1f, 0.15f, 0.22f, 0.33f, 0.5f, 1 };

        private static float[] CREATE_RUNE_EFFECT = { 2, 2, 3, 3, 3, 4 };

        private static float[] DAMAGE_RUNE_EFFECT = { 0.2f, 0.25f, 0.3f, 0.35f, 0.45f, 0.7f };
        private static float[] DESTROY_RUNE_EFFECT = { 0.05f, 0.1f, 0.2f, 0.4f, 0.7f, 1f };

        public static float GetDefaultValue(RuneType type, int level)
        {
            // Clamping keeps the index inside the six-entry tables; for example, level 9 with
            // PROTECT_BUFF reads index 5 and returns 8. Types with no case here, such as UNKNOWN,
            // fall through to 0.
            level = Mathf.Clamp(level, 0, MAX_LEVEL);
            switch (type)
            {
                case RuneType.REGENERATION_BUFF: return REGENERATION_RUNE_EFFECT[level];
                case RuneType.PROTECT_BUFF: return PROTECT_RUNE_EFFECT[level];
                case RuneType.DEAL_DAMAGE: return DAMAGE_RUNE_EFFECT[level];
                case RuneType.ATTACK_SPEED_BUFF: return ATTACK_SPEED_EFFECTS[level];
                case RuneType.ATTACK_DAMAGE_BUFF: return ATTACK_DAMAGE_EFFECTS[level];
                case RuneType.DESTROY_LEVEL: return DESTROY_RUNE_EFFECT[level];

                case RuneType.CREATE_RUNE: return CREATE_RUNE_EFFECT[level];
            }
            return 0;
        }
        public static string GetRuneDescription(RuneType type)
        {
            return LanguageManager.GetText("runeDescription" + (int)type);
        }
    }
}
