/*
 * Turns server battle messages into local battle actions and UI updates for battles driven over
 * the network. OnHandleBattleMessage dispatches by message type. The members message fills player
 * data and the element lookup, and the level-data message writes the map ID and paths into
 * _levelData. The towers message adds tower data and calls Initialize, which sets
 * _isBattleInitialized. Snapshot, attack, transform, shoot and damage messages are dropped until
 * that flag is set, while rune, ult, quest, countdown, surrender and end messages are handled at
 * any time. Most handlers wrap the message fields into an action object stamped with BattleTime
 * and pass it to an Execute method of the base controller.
 */
using Battle.Action;
using Battle.ActionSource;
using Battle.InitializeData;
using Battle.Runes;
using Battle.Squad;
using Battle.Tower;
using MyNetwork;
using MyNetwork.BattleMessage;
using MyNetwork.ClientMessage;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Battle.Controller
{
    public abstract class NetMsgExecutorBattleControler : BattleController
    {
        /// <summary>
        /// Element per player ID, built from the members message. Slot 0 holds EMPTY and slot n
        /// holds the element of the nth entry in the members list, so IDs map by list position, not
        /// by each player's playerId field.
        /// </summary>
        protected ElementType[] _playersElementsById;
        /// <summary>
        /// Created in Awake, then filled step by step by the level-data and towers messages before
        /// being handed to Initialize.
        /// </summary>
        protected LoadedLevelData _levelData;
        /// <summary>
        /// Set at the end of Initialize. Until then, OnHandleBattleMessage discards snapshot,
        /// attack, transform, shoot and damage messages.
        /// </summary>
        protected bool _isBattleInitialized = false;

        public override ElementType GetElementByPlayerID(byte playerID)
        {
            // Falls back to DARK instead of throwing when the table hasn't been built yet or the
            // ID lies past its end. For example, with two players the table has length 3, so ID 3
            // returns DARK.
            if (_playersElementsById == null || playerID < 0 || playerID >= _playersElementsById.Length)
                return ElementType.DARK;

            return _playersElementsById[playerID];
        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);

            // The background map is chosen by the ID that arrived earlier in the level-data
            // message.
            BattleManager.Instance.InstanceBackMapByID(levelData.GetBackgroundMapID());
            // Input controllers are created only for a real player, never for the viewer ID.
            if (ControlledPlayerID != BattleConstants.BATTLE_VIEWER_ID) 
                InitializeInputControllers ();
            // The flag is raised only after the whole setup, so gated messages never reach towers
            // that haven't been created yet.
            _isBattleInitialized = true;
        }

        public override void Surrender()
        {
            base.Surrender();
            // A viewer leaves the scene at once. A player only notifies the server with
            // LeaveBattle, and the scene is not changed here.
            if (ControlledPlayerID == BattleConstants.BATTLE_VIEWER_ID)
            {
                GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
            }
            else
            {
                LeaveBattle lb = new LeaveBattle();
                NetworkManager.Instance.SendClientMessage(lb);
            }
        }

        public virtual void OnHandleBattleMessage(IServerBattleMsg message)
        {
            if (message is MembersDataMsg)
            {
                OnHandleMembersData(message as MembersDataMsg);
            }
            else if (message is BattleLevelData)
            {
                BattleLevelData levelData = message as BattleLevelData;
                // Only the map ID and paths are stored here. Initialize is triggered by the towers
                // message, so these values are used only if this message arrives before it.
                _levelData.mapID = levelData.backgroundMapID;
                _levelData.paths = levelData.paths;
            }
            else if (message is TowersSquadsDataMsg)
            {
                TowersSquadsDataMsg towerData = message as TowersSquadsDataMsg;
                _levelData.towersData = towerData.towersData;
                // This message triggers Initialize, using whatever members and level data have
                // arrived before it.
                Initialize(_levelData);
            }
            else if (message is BattleLoadingStep)
            {
            }
            else if (message is BeginCoundown)
            {
                BeginCoundown bm = message as BeginCoundown;
                // The countdown takes the server timer and the controlled player's element, which
                // is DARK when that ID lies outside the element table.
                _battleView.countdownUI.Initialize(bm.countdownTimer, GetElementByPlayerID(ControlledPlayerID));
            }
            else if (message is BattleSnapshot)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleSnapshot(message as BattleSnapshot);
            }
            else if (message is AttackDataMessage)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleAttackMessage(message as AttackDataMessage);
            }
            else if (message is BeginTransformTowerMessage)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleBeginTransformTower(message as BeginTransformTowerMessage);
            }
            else if (message is SuccessTransformTowerMessage)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleSuccessTransformTower(message as SuccessTransformTowerMessage);
            }
            else if (message is BulletShootMessage)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleBulletShootMessage(message as BulletShootMessage);
            }
            else if (message is SquadTakeDamage)
            {
                if (_isBattleInitialized == false)
                    return;
                OnHandleSquadTakeDamage(message as SquadTakeDamage);
            }
            else if (message is DefenciveUltStateMsg)
            {
                DefenciveUltStateMsg towerMsg = message as DefenciveUltStateMsg;
                // Ult toggles are not gated by initialization and are stamped with the local
                // BattleTime.
                DefenciveUnlimitedRangeAction towerAction = new DefenciveUnlimitedRangeAction(BattleTime, towerMsg.towerID, towerMsg.isOn);
                ExecuteChangeDefenciveUnlimitedState(towerAction);
            }
            else if (message is CollectRuneMsg)
            {
                OnHandleCollectAltarRuneMsg(message as CollectRuneMsg);
            }
            else if (message is UseRuneMsg)
            {
                OnHandleUseRuneMsg(message as UseRuneMsg);
            }
            else if (message is SynchronizePlayerRunes)
            {
                SynchronizePlayerRunes sprMsg = message as SynchronizePlayerRunes;
                BattlePlayer player = GetBattlePlayer(sprMsg.playerID);
                if (player != null)
                {
                    // The player's rune list is replaced wholesale by the server's copy, then the
                    // portrait UI is redrawn together with the bonus values.
                    player.runes = sprMsg.runes;
                    BattlePlayerInformationUI infUi = _battleView.GetPlayerInformation(sprMsg.playerID);
                    if (infUi != null)
                        infUi.UpdateRunesUI(player.runes, player.battleBonusValues);
                }
            }
            else if (message is EmergenceRuneMsg)
            {
                EmergenceRuneMsg emrMsg = message as EmergenceRuneMsg;
                var emergenceAction = new EmergenceRuneAction(BattleTime, emrMsg.squadID, emrMsg.emergenceRune);
                ExecuteEmergenceRuneAction(emergenceAction);
            }
            else if (message is ShowAttentionRoadMsg)
            {
                var sarMsg = message as ShowAttentionRoadMsg;
                List<TowerPath> paths = new List<TowerPath>();
                for (int i = 0; i < sarMsg.pathsDirection.Length; i++)
                {
                    // Directions with no matching path are skipped, and the warning coroutine
                    // starts only if at least one path was found.
                    var path = FindPath(sarMsg.pathsDirection[i]);
                    if (path != null)
                        paths.Add(path);
                }
                if (paths.Count > 0)
                    StartCoroutine(ShowEnemyAttackPaths(sarMsg.element, paths.ToArray()));

            }
            else if (message is BattleQuestEventMsg)
            {
                var bqeMsg = message as BattleQuestEventMsg;
                if (_battleView.battleQuestsUI != null)
                {
                    if (!_battleView.battleQuestsUI.isVisible)
                        _battleView.battleQuestsUI.SetVisible(true);
                    // A targetPlayerID of 0 delivers the event to everyone. Otherwise only the
                    // addressed player's quest UI reacts, although the panel is made visible
                    // either way.
                    if (bqeMsg.targetPlayerID == 0 || bqeMsg.targetPlayerID == ControlledPlayerID)
                        _battleView.battleQuestsUI.OnQuestEvent(bqeMsg.questType, bqeMsg.questStep, bqeMsg.values);
                }
            }
            else if (message is BattleEndResult)
            {
                OnHandleBattleEndResult(message as BattleEndResult);
            }
            else if (message is SurrenderBattleMsg)
            {
                SurrenderBattleMsg sbMsg = message as SurrenderBattleMsg;
                BattlePlayerInformationUI informationUI = _battleView.GetPlayerInformation(sbMsg.playerID);
                if (informationUI != null)
                    informationUI.SetSurrenderIconVisible(true);
            }
        }

        protected virtual void OnHandleMembersData(MembersDataMsg bonusesMsg)
        {
            battleType = bonusesMsg.battleType;
            // ControlledPlayerID must be set before GetBattlePlayer and SearchAndSaveAllyPlayers,
            // which both depend on it.
            ControlledPlayerID = bonusesMsg.playerID;
            _battlePlayers = bonusesMsg.battlePlayers;
            controlledBattlePlayer = GetBattlePlayer(ControlledPlayerID);
            if (controlledBattlePlayer != null)            
                controlledBattlePlayer.expAtStart = PlayerManager.Instance.GetCurrentExpirience(PlayerManager.Instance.SelectedElement);            

            SearchAndSaveAllyPlayers();
            // Sized one larger than the player list so that slot 0 can stay EMPTY. For example,
            // two players give [EMPTY, element1, element2].
            _playersElementsById = new ElementType[_battlePlayers.Length + 1];
            _playersElementsById[0] = ElementType.EMPTY;
            for (int i = 0; i < _battlePlayers.Length; i++)
            {
                BattlePlayer bPlayer = _battlePlayers[i];
                _playersElementsById[i + 1] = bPlayer.element;
            }
            _battleView.InitializePlayerPortrets(_battlePlayers);
        }

        protected virtual void OnHandleBattleEndResult(BattleEndResult endResult)
        {
            // Shows the controlled player's result. For a viewer, controlledBattlePlayer is null,
            // so the first winner found in the list is shown instead.
            BattlePlayer player = controlledBattlePlayer;
            for (int i = 0; i < _battlePlayers.Length; i++)
            {
                BattleRewards br = null;
                // Rewards are looked up by playerId. A player missing from the dictionary keeps
                // whatever rewards and rating it already had.
                endResult.battleRewards.TryGetValue(_battlePlayers[i].playerId, out br);
                if(br != null)
                {
                    _battlePlayers[i].rewards = br;
                    _battlePlayers[i].multiplayerRating = br.currentMultiplayerRating;
                    if (player == null && br.isWin)
                    {
                        player = _battlePlayers[i];
                    }
                }
            }
            // OnBattleEnd runs before the result coroutine starts, so subclasses finish their
            // end-of-battle work before the result screen appears.
            OnBattleEnd();            
            StartCoroutine(ShowBattleResultUI(player));
        }

        protected IEnumerator ShowBattleResultUI(BattlePlayer player)
        {
            // WaitForSeconds counts scaled time, so the 0.7 s delay stretches or shrinks with
            // Time.timeScale.
            yield return new WaitForSeconds(0.7f);
            _battleView.CreateBattleResult();
            if (_battleView.battleResult != null)
            {
                // Stars shown are compliteQuality minus one. For example, a quality of 3 shows 2
                // stars, and a quality of 1 or less shows none.
                if (player != null && player.rewards != null && player.rewards.compliteQuality > 1)
                { 
                    _battleView.battleResult.ShowStars(player.rewards.compliteQuality - 1);
                }
                // The second argument tells the result screen whether the shown player is the
                // local one. It is false when a viewer is shown the winner.
                _battleView.battleResult.Initialize(player, (player == controlledBattlePlayer));
                _battleView.battleResult.InitializeNextBtn(1, delegate
                {
                    GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
                });
            }
        }

        private void SearchAndSaveAllyPlayers()
        {
            // Does nothing without a controlled player, as for a viewer. _allyPlayers is assigned
            // only when at least one teammate other than the local player is found, and otherwise
            // keeps its previous value.
            if (controlledBattlePlayer != null)
            { 
                List<BattlePlayer> list = null;
                for (int i = 0; i < _battlePlayers.Length; i++)
                {
                    if (_battlePlayers[i].playerId != ControlledPlayerID && _battlePlayers[i].teamID == controlledBattlePlayer.teamID)
                    {
                        if (list == null)
                            list = new List<BattlePlayer>();
                        list.Add(_battlePlayers[i]);
                    }
                }
                if (list != null)
                    _allyPlayers = list.ToArray();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Must exist before the first level-data message writes into it.
            _levelData = new LoadedLevelData();
        }
        
        protected void OnHandleAttackMessage(AttackDataMessage attackData)
        {
            if (attackData.squadsData == null)
                return;

            for (int i = 0; i < attackData.squadsData.Length; i++)
            {
                // One action per squad entry. Each action uses the battle time carried in the
                // message rather than the local BattleTime.
                AttackAction action = new AttackAction(attackData.battleTime, attackData.squadsData[i]);
                ExecuteAttackAction(action);
            }
        }       

        protected override void OnBulletHitSquad(BaseBullet bullet)
        {
            base.OnBulletHitSquad(bullet);

            if (bullet == null)
                return;

            AbstractSquad squad = FindSquadByID(bullet.TargetSquadID);
            if (squad != null)
            {
                // After the base handling, the target squad's current health is pushed as a hit
                // action, so the hit resolves to the health the squad has locally.
                BulletHitSquadAction bulletSyncAction = new BulletHitSquadAction(BattleTime, bullet.TargetSquadID, squad.actualHealth);
                ExecuteBulletHitSquad(bulletSyncAction);
            }
        }

        private void OnHandleCollectAltarRuneMsg(CollectRuneMsg collectMsg)
        {
            var collectAction = new CollectRuneAction(BattleTime, collectMsg.playerID, collectMsg.runeSourceType, collectMsg.runeSourceID, collectMsg.createdRune);
            ExecuteCollectRune(collectAction);
        }

        private void OnHandleUseRuneMsg(UseRuneMsg useRune)
        {
            var useRuneAction = new UseRuneAction(BattleTime, useRune.playerID, useRune.towerID, useRune.runeSocketID, useRune.runeType, useRune.runeLevel);
            useRuneAction.towerEffect = useRune.towerEffect;
            useRuneAction.createdRunes = useRune.createdRunes;
            ExecuteRuneAction(useRuneAction);
        }

        private void OnHandleSnapshot(BattleSnapshot snapshot)
        {
            // The first snapshot received while LOADING starts play, even if it carries no tower
            // data.
            if (State == BattleState.LOADING)
            {
                ChangeBattleState(BattleState.PLAY);
                OnBattleStartPlay();                
            }
            if (snapshot == null || snapshot.towersSyncData == null)
                return;
            // Rounds up and shows no decimals. For example, 12.3 s is displayed as "13".
            _battleView.SetLevelTimerText(System.Math.Ceiling(snapshot.battleTime).ToString("f0"));
            for (int i = 0; i < snapshot.towersSyncData.Length; i++)
            {
                TowerSnapshotData tData = snapshot.towersSyncData[i];
                if (tData == null)
                    continue;
                // Tries the tower at the same array index first and searches by ID only when the
                // IDs differ.
                if (_towers[i].UniqueID == tData.towerID)
                {
                    _towers[i].SynchronizeData(tData);
                }
                else
                {
                    BaseTower tower = FindTowerByID(tData.towerID);
                    if (tower != null)
                    {
                        tower.SynchronizeData(tData);
                    }
                }
            }

            if (snapshot.specialData != null && snapshot.specialData.Length > 0)
            {
                byte[] specialData = snapshot.specialData;
                if (battleType == BattleType.TDEFENCE)
                {
                    if (specialData.Length >= 4)
                    {
                        // Reads three shorts at byte offsets 0, 2 and 4: total waves, current wave
                        // and completed waves.
                        short totalWaves = ByteUtils.toShort(specialData, 0);
                        short cWave = ByteUtils.toShort(specialData, 2);
                        short compliteWaves = ByteUtils.toShort(specialData, 4);
                        _battleView.ShowTowerDefenceUI(totalWaves, cWave, compliteWaves);
                    }
                }
            }
        }

        private void OnHandleBeginTransformTower(BeginTransformTowerMessage tData)
        {
            if (tData == null)
                return;

            // Describes the tower after transformation: its type, its owner and its level.
            // Transform time and remaining power come from the server as well.
            var towerValues = new TargetTransformValues(tData.towerType, tData.playerID, tData.level);
            var btAction = new BeginTransformTower(BattleTime, tData.towerID, tData.TransformTime, towerValues, tData.RemainingPower);
            
            ExecuteBeginTransformTower(btAction);
        }

        private void OnHandleSuccessTransformTower(SuccessTransformTowerMessage succesData)
        {
            if (succesData == null || succesData.initializeData == null)
                return;
            // Skipped when the server sent no initialization data for the finished tower.
            SuccessTransformTower buildAction = new SuccessTransformTower(BattleTime, succesData.towerID, succesData.initializeData);
            ExecuteSuccessTransformTower(buildAction);
        }

        private void OnHandleBulletShootMessage(BulletShootMessage bulletMessage)
        {
            var shootAction = new DefensiveShootAction(BattleTime, bulletMessage.towerID, bulletMessage.squadID);
            // The bullet's element is taken from the shooting player's ID through the element
            // table.
            shootAction.SetBulletValues(bulletMessage.bulletID, GetElementByPlayerID(bulletMessage.playerID),
                bulletMessage.damage, bulletMessage.bulletSpeed, bulletMessage.flags);
            ExecuteDefenciveShoot(shootAction);
        }

        private void OnHandleSquadTakeDamage(SquadTakeDamage squadDamageMessage)
        {
            BaseBullet bullet = FindBulletByID(squadDamageMessage.bulletID);
            // While the bullet is still in flight, the squad's health is only capped at the server
            // value and never raised. For example, health 50 with remaining 30 becomes 30, while
            // health 20 stays 20. Without a flying bullet, the hit is applied at once as an
            // action.
            if (bullet != null && bullet.State == BaseBullet.BulletState.MOVE)
            {
                AbstractSquad squad = FindSquadByID(squadDamageMessage.squadIndex);
                if (squad != null && squad.actualHealth > squadDamageMessage.remainingPower)
                    squad.actualHealth = squadDamageMessage.remainingPower;
            }
            else
            {
                BulletHitSquadAction bulletSyncAction = new BulletHitSquadAction(BattleTime, squadDamageMessage.squadIndex, squadDamageMessage.remainingPower);
                ExecuteBulletHitSquad(bulletSyncAction);
            }
        }
    }
}
