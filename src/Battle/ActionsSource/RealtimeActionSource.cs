/*
 * Runs a realtime battle from server messages. Battle packets arrive through the NetworkManager
 * event, are wrapped into battle messages and queued under a lock, and Update drains the queue.
 * Loading is a handshake: Awake requests members data, and each loading reply triggers the request
 * for the next step (paths, then towers and squads, then complete). The first members data message
 * creates the RealtimeBattleController, and from then on every handled message is forwarded to it.
 */
using UnityEngine;
using System.Collections.Generic;
using MyNetwork.BattleMessage;
using MyNetwork;

namespace Battle.ActionSource
{
    public sealed class RealtimeActionSource : AbstractActionSource
    {

        /// <summary>
        /// Battle controller component
        /// </summary>
        private Battle.Controller.NetMsgExecutorBattleControler _battleController;
        /// <summary>
        /// Server message queue
        /// </summary>
        private List<IServerBattleMsg> _handledBattleMessages;


        /// <summary>
        /// A null message is dropped silently, and so is any message sent when no NetworkManager
        /// exists. Otherwise the message is wrapped in a BattlePacketMsg and sent.
        /// </summary>
        public void SendBattleMessage(IClientBattleMsg battleMsg)
        {
            if (NetworkManager.Instance != null && battleMsg != null)
            {
                var msg = new MyNetwork.ClientMessage.BattlePacketMsg(battleMsg);
                NetworkManager.Instance.SendClientMessage(msg);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _handledBattleMessages = new List<IServerBattleMsg>();

            //if server response
            if (NetworkManager.Instance != null) NetworkManager.Instance.OnHandleServerMessage += OnHandleServerMsg;

            SendBattleLoadingStep(BattleLoadingStep.LoadingStep.MEMBERS_DATA);
        }

        private void SendBattleLoadingStep(BattleLoadingStep.LoadingStep step)
        {
            var loadMsg = new BattleLoadingStep(step);
            SendBattleMessage(loadMsg);
        }

        protected override void Update()
        {

            if (_handledBattleMessages == null)
                return;

            // This lock pairs with the one in OnHandleServerMsg, so no message can be added
            // between running the queue and clearing it.
            lock (_handledBattleMessages)
            {
                if (_handledBattleMessages.Count > 0)
                {
                    for (int i = 0; i < _handledBattleMessages.Count; i++)
                        ExecuteHandledBattleMessage(_handledBattleMessages[i]);
                    _handledBattleMessages.Clear();
                }
            }
        }

        /// <summary>
        /// Determine which action will be performed with this message
        /// </summary>
        private void ExecuteHandledBattleMessage(IServerBattleMsg battleMsg)
        {
            if (battleMsg is MembersDataMsg)
            {
                // Because of the null check, a repeated members data message creates no second
                // controller and requests paths only once.
                if (_battleController == null)
                {
                    _battleController = gameObject.AddComponent<Battle.Controller.RealtimeBattleController>();
                    SendBattleLoadingStep(BattleLoadingStep.LoadingStep.PATHS_DATA);
                }
            }
            else if (battleMsg is BattleLevelData)
            {
                SendBattleLoadingStep(BattleLoadingStep.LoadingStep.TOWERS_SQUADS_DATA);
            }
            else if (battleMsg is TowersSquadsDataMsg)
            {
                SendBattleLoadingStep(BattleLoadingStep.LoadingStep.COMPLITE);
            }

            // Messages that arrive before the controller exists are not forwarded. The members
            // data message itself is forwarded, since the controller is created just above.
            if (_battleController != null)
                _battleController.OnHandleBattleMessage(battleMsg);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            //if server response
            if (NetworkManager.Instance != null) NetworkManager.Instance.OnHandleServerMessage -= OnHandleServerMsg;
        }

        private void OnHandleServerMsg(IServerMessage message)
        {
            if (message is MyNetwork.ClientMessage.BattlePacketMsg)
            {
                var battlemsg = message as MyNetwork.ClientMessage.BattlePacketMsg;

                IServerBattleMsg wrapMessage = NetworkManager.Instance.WrapBattleMsg(battlemsg.headerCode, battlemsg.battleMsgBytes);
                if (wrapMessage != null)
                {
                    lock (_handledBattleMessages)
                    {
                        _handledBattleMessages.Add(wrapMessage);
                    }
                }
            }
        }
    }
}
