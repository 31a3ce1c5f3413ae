/*
 * Feeds a downloaded replay into a battle. Each frame it first waits until BattleManager holds a
 * fully loaded replay, then unpacks it and adds a ReplayBattleController. After that it hands each
 * stored message to the controller once the controller's battle time reaches that message's time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Battle.InitializeData;
using Battle.Controller;

namespace Battle.ActionSource
{
    public class ReplayActionSource : AbstractActionSource
    {
        /// <summary>
        /// Battle controller component
        /// </summary>
        private ReplayBattleController _battleController;
        private LinkedList<ReplayMessagePacket> _replayPacketList;

        private bool _initialized;

        protected override void Update()
        {
            base.Update();
            // The _initialized flag guards the controller: until loading finishes,
            // _battleController is null and must not be read.
            if (!_initialized)
                CheckReplayCompliteLoading();
            else
            {
                if (_battleController.State == BattleState.PAUSED) return;

                while (_replayPacketList.Count > 0)
                {
                    // The loop stops at the first packet that is not yet due, so packets are
                    // expected in ascending battleTime order. For example, at time 5.0 the packets
                    // at 4.8 and 5.0 are dispatched, while one at 5.2 waits for a later frame.
                    if (_replayPacketList.First.Value.battleTime <= _battleController.BattleTime)
                    {
                        _battleController.OnHandleBattleMessage(_replayPacketList.First.Value.msg);
                        _replayPacketList.RemoveFirst();
                    }
                    else break;
                }
            }
        }

        private void CheckReplayCompliteLoading()
        {
            var replayData = BattleManager.Instance.replayData;
            if (replayData != null && replayData.IsFullLoaded())
            {
                _initialized = true;
                _replayPacketList = replayData.UnzipPacketsToMessages();
                _battleController = gameObject.AddComponent<ReplayBattleController>();
                DebugManager.Log("Total commands count " + _replayPacketList.Count);
                // Clearing the shared field makes BattleManager create a new ReplayData when parts
                // of the next replay arrive.
                BattleManager.Instance.replayData = null;
            }
        }
    }
}
