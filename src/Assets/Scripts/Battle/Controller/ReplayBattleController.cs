/*
 * Plays back a battle from a stream of server battle messages, with no player commands. Messages
 * go through the inherited handler. After the towers message triggers Initialize, a coroutine
 * hides the loading screen, waits two seconds and switches to PLAY. The command overrides either
 * refuse or do nothing, the controlled player becomes the viewer ID, and time-scale controls are
 * offered until the end result arrives.
 */
using UnityEngine;
using MyNetwork.BattleMessage;
using Battle.Tower;
using Battle.InputCommander;
using Battle.Action;
using System.Collections.Generic;
using System.Collections;
using MyNetwork;
using Battle.Squad;

namespace Battle.Controller
{
    public class ReplayBattleController : NetMsgExecutorBattleControler
    {
        public override void OnHandleBattleMessage(IServerBattleMsg message)
        {
            base.OnHandleBattleMessage(message);

            if (message is TowersSquadsDataMsg)
            {
                // Runs after the base handler, so Initialize has already completed. The coroutine
                // is started by its method name, which therefore must match StartAfterDelay.
                StartCoroutine("StartAfterDelay");
            }
        }

        IEnumerator StartAfterDelay()
        {
            _battleView.HideLoadingUI();
            // The two-second wait counts scaled time.
            yield return new WaitForSeconds(2f);
            ChangeBattleState(BattleState.PLAY);
            OnBattleStartPlay();
        }

        protected override void Awake()
        {
            base.Awake();
            // The view is switched to viewer mode in Awake, before any message arrives.
            _battleView.isViewerMode = true;
        }

        protected override void Initialize(ILevelData levelData)
        {
            base.Initialize(levelData);
            // Set after the base call, so the base's viewer check still sees the ID from the
            // members message.
            ControlledPlayerID = BattleConstants.BATTLE_VIEWER_ID;
            // Tower transformations are disabled for the whole replay.
            IsAllowedTowerTransform = false;
            _battleView.InitializeTimeScaleButtons();
            _battleView.SetVisibleAttackRatioButtons(false);
        }

        public override void Surrender()
        {
            GameManager.Instance.ChangeScene(GameScene.MAIN_MENU);
        }

        protected override void InitializeInputControllers()
        {
            gameObject.AddComponent<ReplayInputCommander>();
        }

        public override void TryCollectAltarRune(AltarTower tower)
        {
            // Commands are forbidden                        
        }

        public override bool TryGiftTowerToPlayer(byte targetPlayer, BaseTransformTower tower)
        {            
            return false;
        }

        public override void SetDefenciveUltState(byte towerID, bool isOn)
        {          
            //Commands are forbidden
        }

        public override bool TryChangeTowerType(byte towerIndex, TowerType newTowerType)
        {
            // Commands are forbidden            
            return false;
        }

        public override bool TryLevelUpTower(byte towerIndex, int level)
        {            
            return false;
        }

        public override bool TrySendSquad(byte controlledID, byte sourceTowerID, byte targetTowerID, float soldiersCount)
        {           
            // Commands are forbidden
            return false;
        }

        protected override void OnSquadCameToTower(AbstractSquad squad)
        {
            // В онлайн битвах обрабатывется снепшотами
        }

        public override bool TrySendSquads(byte controlledID, byte[] sourceTowersID, byte targetTowerID, float attackRatio)
        {
            // Commands are forbidden
            return false;
        }

        protected override void OnHandleBattleEndResult(BattleEndResult endResult)
        {
            base.OnHandleBattleEndResult(endResult);
            // Undoes any speed change made with the time-scale buttons and then hides those
            // buttons.
            Time.timeScale = 1;
            _battleView.SetVisibleTimeScaleButtons(false);
        }
    }
}
