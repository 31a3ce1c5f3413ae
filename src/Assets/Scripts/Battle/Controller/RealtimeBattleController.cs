/*
 * Sends the local player's battle commands to the server as battle messages instead of changing
 * the battle directly, and takes results back through the inherited message handling. Each command
 * method checks ownership or tower state, builds a message stamped with ControlledPlayerID, and
 * passes it to the RealtimeActionSource component fetched in Awake. Viewer mode, decided in
 * Initialize, hides the attack-ratio buttons and blocks emergence-rune pickup. For non-viewers,
 * OnBattleEnd copies the player's runes and rating to PlayerManager.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Battle.ActionSource;
using Battle.Tower;
using Battle.Action;
using Battle.Squad;
using Battle.Runes;

namespace Battle.Controller
{ 
    class RealtimeBattleController : NetMsgExecutorBattleControler
    {
        private RealtimeActionSource _actionSource;
        /// <summary>
        /// True when ControlledPlayerID is 0 or the viewer ID. It is set in Initialize, so it reads
        /// false before then.
        /// </summary>
        public bool isViewerMode = false;

        public override void ApplyRuneTarget(byte towerID, byte runeID)
        {
            // The rune type is looked up before the base call. UNKNOWN is sent when the rune ID
            // isn't among the player's runes.
            var runeType = RuneType.UNKNOWN;
            var rune = GetPlayerRune(runeID);
            if (rune != null)
                runeType = rune.runeType;
                
            base.ApplyRuneTarget(towerID, runeID);
            // The rune is applied locally by the base class and also reported to the server.
            var msg = new UseRuneMsg(ControlledPlayerID, towerID, runeID, runeType);
            _actionSource.SendBattleMessage(msg);
        }       

        public override void SetDefenciveUltState(byte towerID, bool isOn)
        {
            // Nothing changes locally here. The new state arrives back from the server as a
            // DefenciveUltStateMsg.
            DefenciveUltStateMsg dstMsg = new DefenciveUltStateMsg(ControlledPlayerID, towerID, isOn);
            _actionSource.SendBattleMessage(dstMsg);
        }

        public override bool TryGiftTowerToPlayer(byte targetPlayer, BaseTransformTower tower)
        {
            // Only the controlled player's own towers can be gifted. The request keeps the tower's
            // type and level and names targetPlayer as the new owner. A return of true means the
            // request was sent, not that the server accepted it.
            if (tower.PlayerID == ControlledPlayerID)
            {
                BeginTransformTowerMessage actionMessage = new
                    BeginTransformTowerMessage(ControlledPlayerID,
                tower.UniqueID, tower.GetTowerType(), targetPlayer, tower.Level);
                _actionSource.SendBattleMessage(actionMessage);

                return true;
            }
            return false;
        }

        public override bool TryLevelUpTower(byte towerIndex, int level)
        {
            BaseTransformTower tower = FindTowerByID <BaseTransformTower>(towerIndex);
            if (tower != null)
            {
                // Requests the tower's current level plus one with the same type and the local
                // player as owner. For example, a level 2 tower asks for level 3.
                BeginTransformTowerMessage actionMessage =
                    new BeginTransformTowerMessage(ControlledPlayerID, towerIndex, tower.GetTowerType(), ControlledPlayerID, tower.Level + 1);
                _actionSource.SendBattleMessage(actionMessage);

                return true;
            }
            return false;
        }

        public override bool TrySendSquad(byte playerID, byte sourceTowerID, byte destTowerId, float power)
        {
            // Returns false without sending anything.
            return false;
        }

        public override bool TrySendSquads(byte controlledID, byte[] sourceTowersID, byte targetTowerID, float attackRatio)
        {
            // Refuses commands issued for any player other than the one this client controls.
            if (controlledID != ControlledPlayerID)
                return false;
            AttackDataMessage attackAction = new AttackDataMessage(ControlledPlayerID, sourceTowersID, targetTowerID, attackRatio);
            _actionSource.SendBattleMessage(attackAction);
            return true;
        }

        public override bool TryChangeTowerType(byte towerIndex, TowerType newTowerType)
        {
            BaseTransformTower tower = FindTowerByID<BaseTransformTower>(towerIndex);
            // Sends a request only when the type actually changes, and keeps the current level.
            if (tower != null && tower.GetTowerType() != newTowerType)
            {
                BeginTransformTowerMessage actionMessage =
                    new BeginTransformTowerMessage(ControlledPlayerID, towerIndex, newTowerType, ControlledPlayerID, tower.Level);
                _actionSource.SendBattleMessage(actionMessage);
                return true;
            }
            return false;
        }

        public override void OnHandleBattleMessage(IServerBattleMsg message)
        {
            base.OnHandleBattleMessage(message);

            if (message is BeginCoundown)
            {
                // Обновляем вид UI после того как пройдём этап подготовки к битве и начался Countdown
                _battleView.HideLoadingUI();
            }
        }

        public override void TryCollectAltarRune(AltarTower tower)
        {
            if (tower == null || tower.PlayerID != ControlledPlayerID)
                return;
            // Shows the full-slots notice once the rune count reaches the maximum, for example 3
            // of 3.
            if (controlledBattlePlayer != null && controlledBattlePlayer.runes.Count >= controlledBattlePlayer.maxRuneCounts)
            {
                _battleView.runesUI.ShowNoPlaceForNewRune();
            }
            // The collect request is sent only while the altar is in WAIT_USE_SPELL.
            if (tower.altarState == AltarState.WAIT_USE_SPELL)
            {               
                var msg = new CollectRuneMsg(ControlledPlayerID, RuneSourceType.ALTAR, tower.UniqueID);
                _actionSource.SendBattleMessage(msg);
            }
        }

        protected override void OnClickEmergenceRune(EmergenceRuneComponent runeComponent)
        {
            base.OnClickEmergenceRune(runeComponent);
           
            // Viewers, destroyed runes and runes belonging to other players produce no request.
            // The base click handling still runs.
            if (!isViewerMode && !runeComponent.isDestroyed && runeComponent.emergencyRune.playerID == ControlledPlayerID)
            {
                var msg = new CollectRuneMsg(ControlledPlayerID, RuneSourceType.EMERGENCE_RUNE, runeComponent.emergencyRune.runeID);
                _actionSource.SendBattleMessage(msg);
            }
        }

        protected override void OnHandleMembersData(MembersDataMsg bonusesMsg)
        {
            base.OnHandleMembersData(bonusesMsg);
            // The server's battle ID is kept on BattleManager.
            BattleManager.Instance.lastOnlineBattleID = bonusesMsg.battleID;
        }

        protected override void Awake()
        {
            base.Awake();

            // Every command goes through this component, so RealtimeActionSource must sit on the
            // same GameObject.
            _actionSource = gameObject.GetComponent<RealtimeActionSource>();
        }

        protected override void OnSquadCameToTower(AbstractSquad squad)
        {
            // В онлайн битвах обрабатывется снепшотами
        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);
            // Decided after the base call, once ControlledPlayerID has come from the members
            // message.
            isViewerMode = (ControlledPlayerID == 0 || ControlledPlayerID == BattleConstants.BATTLE_VIEWER_ID);
            _battleView.isViewerMode = isViewerMode;
            if (isViewerMode)
            {
                _battleView.SetVisibleAttackRatioButtons(false);
            }
            else
            {
                for (int i = 0; i < _towers.Length; i++)
                {
                    if (_towers[i].PlayerID == ControlledPlayerID)
                    {
                        // Highlights the towers the local player starts with.
                        _towers[i].ShowAttentionTowerEffect();
                    }
                }
            }
        }

        protected override void OnBattleEnd()
        {
            base.OnBattleEnd();
            // Viewers skip this step. A player's final runes and the rating from the end result
            // are handed to PlayerManager.
            if (isViewerMode == false)
            {
                BattlePlayer player = GetBattlePlayer(ControlledPlayerID);
                if (player != null && player.runes != null)
                {
                    PlayerManager.Instance.runesToBattleList = player.runes;
                    PlayerManager.Instance.SetMultiplayerRating(player.multiplayerRating);
                }
            }
        }

        
    }
}
