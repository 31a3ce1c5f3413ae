/*
 * Checks the client's packet layout byte for byte. A request built by reflection must serialize to
 * a hand-written array, and server packets built with BigEndianByteBuffer must parse back through
 * AuthenticationResponce and SynchronizePlayerProgressMsg. Header writes the session key and
 * opcode, then the test writes the body. WriteFirstShort is called last with the full Count, so
 * the length field holds the number of bytes that follow it. WriteSynchData and AssertSynchData
 * share one fixed pair of progress blobs, so both reply types are checked against the same values.
 */
using System;
using MyNetwork;
using MyNetwork.ClientMessage;
using MyNetwork.ServerMessage;
using PlayerData;
using ServerMessage;
using Utils;
using Xunit;

namespace Embattle.Tests
{
    /// <summary>The client's packets as protocol.md frames them, built and read through the game's own classes.</summary>
    public class ProtocolTests
    {
        [Fact]
        public void AuthenticationRequestIsFramedAsTheProtocolSays()
        {
            // SESSION_KEY is static and other tests change it. It must be 0 here to match the four
            // zero key bytes expected.
            NetworkManager.SESSION_KEY = 0;
            // AuthenticationRequest is internal to the game's assembly.
            Type type = typeof(IClientMessage).Assembly.GetType("MyNetwork.ClientMessage.AuthenticationRequest");
            // The name "Né" has 2 characters but 3 UTF-8 bytes, so a length prefix that counted
            // characters would give 2 instead of 3.
            IClientMessage request = (IClientMessage)Activator.CreateInstance(type, (byte)1, "ab", "Né");

            // The length 18 is 4 key bytes + 2 opcode bytes + 3 single bytes + 4 for the hash + 5
            // for the name.
            byte[] expected =
            {
                0x00, 0x12,                     // L = 18 bytes after the length field
                0x00, 0x00, 0x00, 0x00,         // session key 0
                0x00, 0x0A,                     // op 10
                0x00, 0x02, 0x01,               // build version, platform, auth kind
                0x00, 0x02, 0x61, 0x62,         // hash "ab"
                0x00, 0x03, 0x4E, 0xC3, 0xA9    // name "Né" in UTF-8
            };
            Assert.Equal(expected, request.toByteArray());
        }

        [Fact]
        public void AuthenticationResponceIsReadFieldByField()
        {
            // Session key 777 and opcode 11, the authentication reply.
            BigEndianByteBuffer packet = Header(777, 11);
            packet.WriteByte((byte)AuthenticationResult.SUCCESS);
            packet.WriteString("Hero");
            WriteSynchData(packet);
            packet.WriteBoolean(false);
            // Count is taken once the body is complete, before the length is put in front.
            packet.WriteFirstShort(packet.Count());

            AuthenticationResponce responce = new AuthenticationResponce();
            responce.wrap(packet.ToArray());

            // sessionAuthKey comes from the four header bytes written by Header.
            Assert.Equal(777, responce.sessionAuthKey);
            Assert.Equal(AuthenticationResult.SUCCESS, responce.authResult);
            Assert.Equal("Hero", responce.playerName);
            AssertSynchData(responce.synchDataArray);
            Assert.False(responce.inBattle);
        }

        [Fact]
        public void SynchronizePlayerProgressMsgIsReadFieldByField()
        {
            // Opcode 12 carries only the synch data after the header.
            BigEndianByteBuffer packet = Header(777, 12);
            WriteSynchData(packet);
            packet.WriteFirstShort(packet.Count());

            SynchronizePlayerProgressMsg message = new SynchronizePlayerProgressMsg();
            message.wrap(packet.ToArray());

            AssertSynchData(message.synchDataArray);
        }

        /// <summary>
        /// Writes no length; callers add it with WriteFirstShort once the body is done.
        /// </summary>
        private static BigEndianByteBuffer Header(int sessionKey, int opcode)
        {
            BigEndianByteBuffer packet = new BigEndianByteBuffer();
            packet.WriteInt(sessionKey);
            packet.WriteShort(opcode);
            return packet;
        }

        // Two SynchData blobs: EXP (level 5, 300 exp, 3 skill points) and a closed CAMPAIGN section 1 with one level
        // (byte 2 of its blob is isOpen = 0, so reading the type at [2] instead of [0] would take it for EXP).
        private static void WriteSynchData(BigEndianByteBuffer packet)
        {
            // EXP blob of 7 bytes: the type byte, level 5, 300 as a 4-byte int, and 3 skill
            // points.
            BigEndianByteBuffer exp = new BigEndianByteBuffer();
            exp.WriteByte((byte)PlayerProgressType.EXP_PROGRESS);
            exp.WriteByte(5);
            exp.WriteInt(300);
            exp.WriteByte(3);

            // One level entry: a first byte of 0 that AssertSynchData does not check, the battle
            // type, open true, 3 stars and record 95.
            BigEndianByteBuffer level = new BigEndianByteBuffer();
            level.WriteByte(0);
            level.WriteByte((byte)BattleType.PROTECT);
            level.WriteBoolean(true);
            level.WriteByte(3);
            level.WriteInt(95);

            // Section blob: the type, section id 1, closed, progress 2, a level count of 1, then
            // the level entry as a length-prefixed blob.
            BigEndianByteBuffer campaign = new BigEndianByteBuffer();
            campaign.WriteByte((byte)PlayerProgressType.CAMPAIGN_PROGRESS);
            campaign.WriteByte(1);
            campaign.WriteBoolean(false);
            campaign.WriteByte(2);
            campaign.WriteShort(1);
            WriteBlob(campaign, level);

            // A count of 2, then each blob behind its own length.
            packet.WriteShort(2);
            WriteBlob(packet, exp);
            WriteBlob(packet, campaign);
        }

        /// <summary>
        /// Each blob is written as a 2-byte big-endian length followed by its bytes.
        /// </summary>
        private static void WriteBlob(BigEndianByteBuffer packet, BigEndianByteBuffer blob)
        {
            packet.WriteShort(blob.Count());
            packet.WriteBytes(blob.ToArray());
        }

        private static void AssertSynchData(PlayerProgressSynchData[] synchData)
        {
            // The blobs must come back in the order they were written: EXP first, then the
            // campaign section.
            Assert.Equal(2, synchData.Length);

            MainPlayerProgressData exp = Assert.IsType<MainPlayerProgressData>(synchData[0]);
            Assert.Equal(5, exp.level);
            Assert.Equal(300, exp.currentExp);
            Assert.Equal(3, exp.availableSkillPoints);

            CampaignSectionData campaign = Assert.IsType<CampaignSectionData>(synchData[1]);
            Assert.Equal(1, campaign.sectionID);
            Assert.False(campaign.isOpen);
            Assert.Equal(2, campaign.currentProgress);
            Assert.Equal(1, campaign.GetLevelCount());
            Assert.Equal(BattleType.PROTECT, campaign.GetBattleType(0));
            Assert.True(campaign.IsLevelOpen(0));
            Assert.Equal(3, campaign.GetLevelStars(0));
            Assert.Equal(95, campaign.GetLevelRecord(0));
        }
    }
}
