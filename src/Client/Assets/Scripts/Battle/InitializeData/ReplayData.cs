/*
 * Collects a replay that arrives as numbered parts, storing each part's raw bytes in its own slot.
 * AddReplayPart fills slots and counts distinct parts, and IsFullLoaded compares that count with
 * the expected total. UnzipPacketsToMessages then walks the stored parts in slot order, reads each
 * one as a series of header-plus-body records, and has the network manager build a battle message
 * from each body. Each decoded message is paired with its battle time in a ReplayMessagePacket.
 */
using System.Collections.Generic;
using MyNetwork.BattleMessage;
using UnityEngine;
using MyNetwork;
using Utils;

namespace Battle.InitializeData
{
    public class ReplayData
    {
        public long battleID;
        public readonly short totalPacketsCount;
        private int _loadedPacketsCount;
        private ReplayDataPart[] _replayParts;
        private List<ReplayDataPart>[] _messageListsArray;

        /// <summary>
        /// Both arrays are sized by the expected part count, and each part number is later used
        /// directly as an index into them.
        /// </summary>
        public ReplayData(long battleID, short totalPackets)
        {
            this.battleID = battleID;
            this.totalPacketsCount = totalPackets;
            _replayParts = new ReplayDataPart[totalPackets];
            _messageListsArray = new List<ReplayDataPart>[totalPackets];
        }

        /// <summary>
        /// Out-of-range IDs and repeats of an already stored part are ignored, so the count rises
        /// once per distinct part. With a total of 3, parts 0, 2, 2, 1 leave the count at 3.
        /// </summary>
        public void AddReplayPart(short id, byte[] packetsArray)
        {
            if (id < 0 || id >= _replayParts.Length)
                return;

            if (_replayParts[id] != null)
                return;

            _replayParts[id] = new ReplayDataPart(id, packetsArray);
            _loadedPacketsCount++;
        }

        public bool IsFullLoaded()
        {
            return _loadedPacketsCount == totalPacketsCount;
        }

        /// <summary>
        /// Missing parts are skipped, so calling this before IsFullLoaded returns only the messages
        /// from parts received so far.
        /// </summary>
        public LinkedList<ReplayMessagePacket> UnzipPacketsToMessages()
        {
            if (_replayParts == null)
                return null;

            LinkedList<ReplayMessagePacket> messagesList = new LinkedList<ReplayMessagePacket>();

            for (int i = 0; i < _replayParts.Length; i++)
            {
                if (_replayParts[i] == null)
                    continue;

                BigEndianByteBuffer reader = new BigEndianByteBuffer(_replayParts[i].packetsArray);
                // The loop continues while a full 7-byte header remains, so trailing bytes shorter
                // than a header are left unread.
                while (reader.CanRead(7))
                {
                    //tot(2)-current(2)-msg(7)(time4-id1-size2)- packetBody(size)
                    float time = reader.ReadFloat();
                    byte bodyID = reader.ReadByte();
                    short size = reader.ReadShort();

                    if (reader.CanRead(size))
                    {
                        byte[] serializeArray = reader.ReadBytes(size);
                        // When the network manager returns null for a body, no packet is added,
                        // but that body's bytes have already been consumed.
                        IServerBattleMsg msg = NetworkManager.Instance.WrapBattleMsg(bodyID, serializeArray);
                        if (msg != null)
                            messagesList.AddLast(new ReplayMessagePacket(time, msg));
                    }
                }
            }

            return messagesList;
        }

        /// <summary>
        /// One received part. Its number equals its slot index in _replayParts.
        /// </summary>
        private class ReplayDataPart
        {
            public short currentPartNumber;
            public byte[] packetsArray;

            public ReplayDataPart(short id, byte[] packetArray)
            {
                this.currentPartNumber = id;
                this.packetsArray = packetArray;
            }
        }
    }

    /// <summary>
    /// Pairs a decoded battle message with the time read from its record header.
    /// </summary>
    public class ReplayMessagePacket
    {
        public float battleTime;
        public IServerBattleMsg msg;

        public ReplayMessagePacket(float time, IServerBattleMsg msg)
        {
            this.battleTime = time;
            this.msg = msg;
        }
    }
}
