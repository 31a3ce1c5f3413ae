/*
 * Holds the command codes that each message writes as the 2-byte field after the session key.
 */
using UnityEngine;

namespace MyNetwork
{
    class NetMessageCode
    {
        /// <summary>
        /// Codes below 100 cover login, progress sync, tutorial and skill tree; codes from 100 up
        /// cover battles, the campaign and replays.
        /// </summary>
        public const short PING = 1;
        public const short BATTLE_MESSAGE = 100;
        public const short MULTIPLAYER_SEARCH_ACTION = 101;
        public const short LEAVE_BATTLE = 103;
        public const short AUTHENTICATIONRE_REQUEST = 10;
        public const short AUTHENTICATIONRE_RESPONCE = 11;
        public const short SYNCHRONIZE_PROGRESS_DATA = 12; // byte array PlayerData.PlayerProgressSynchData[]

        public const short TUTORIAL_STEP_COMPLITE = 20;

        public const short SAVE_SKILL_TREE = 50;

        public const short START_COMPANING = 110;

        public const short VIEW_ACTIVE_BATTLE = 120;
        /// <summary>
        /// Replay loading uses two adjacent codes, the request and the data-part messages.
        /// </summary>
        public const short LOAD_REPLAY_BATTLE = 130;
        public const short BATTLE_REPLAY_DATA_PART = 131;
        public const short ACTIVE_BATTLES_LIST_INFO = 200;
        public const short LOAD_COMPANING_TOP_BATTLES_LIST = 201;
        public const short MULTIPLAYER_SCENE_STATISTIC = 202;
    }
}
