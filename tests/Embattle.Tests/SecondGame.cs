/*
 * Acts as a second player over raw TCP on port 21121. Its constructor connects, sends the log-in
 * with opcode 10 and blocks until the reply with opcode 11; after that, search, battle, attack and
 * surrender messages can be sent. Outgoing packets go through a GameServer.Session whose write
 * delegate writes to the socket, so their framing and session key follow the server's own format.
 * Receive skips every packet with another opcode and stores the session key of the one it returns,
 * so later sends carry that key.
 */
using System.Net.Sockets;
using EmbattleServer;
using Utils;

namespace Embattle.Tests
{
    /// <summary>
    /// A second game on the wire beside the one the tests run (packets framed as the server frames its own): it logs in,
    /// searches a battle, loads it once found, and sends the few commands a test asks of it.
    /// </summary>
    public sealed class SecondGame
    {
        /// <summary>
        /// Connects while the object is being built, so a server must already be listening when the
        /// constructor runs.
        /// </summary>
        private readonly TcpClient _tcp = new TcpClient("127.0.0.1", 21121);
        private readonly GameServer.Session _out = new GameServer.Session();

        public SecondGame(string name)
        {
            // Must be set before the first Send, which writes through this delegate.
            _out.write = bytes => _tcp.GetStream().Write(bytes, 0, bytes.Length);
            // Log-in body: three single bytes, an empty hash and the name, in the field order of
            // the request that ProtocolTests checks.
            BigEndianByteBuffer logIn = new BigEndianByteBuffer();
            logIn.WriteByte(0);
            logIn.WriteByte(2);
            logIn.WriteByte(0);
            logIn.WriteUTF8("");
            logIn.WriteString(name);
            _out.Send(10, logIn);
            // Blocks until the log-in reply arrives and takes the session key from it.
            Receive(11);
        }

        public void Search(BattleType type)
        {
            BigEndianByteBuffer search = new BigEndianByteBuffer();
            search.WriteByte(0);
            search.WriteByte((byte)type);
            search.WriteByte(0);
            search.WriteShort(0);
            _out.Send(101, search);
        }

        public void LoadTheBattleWhenFound()
        {
            // Reads search replies (opcode 101) until byte 6, the first body byte after the key
            // and the opcode, equals SUCCESS_FOUND.
            while (Receive(101)[6] != (byte)MyNetwork.ClientMessage.MultiplayerActionType.SUCCESS_FOUND)
            {
            }
            // Then sends four battle messages with code 2 and values 0 to 3.
            for (byte step = 0; step < 4; step++)
            {
                BattleMessage(2, step);
            }
        }

        /// <summary>Every soldier of the source tower to the target tower.</summary>
        public void Attack(byte player, byte source, byte target)
        {
            BigEndianByteBuffer attack = new BigEndianByteBuffer();
            attack.WriteByte(11);
            attack.WriteByte(player);
            attack.WriteShort(1);
            attack.WriteByte(source);
            attack.WriteByte(target);
            attack.WriteFloat(1f);
            // Uses opcode 100, the same one BattleMessage uses.
            _out.Send(100, attack);
        }

        public void Surrender()
        {
            // Opcode 103 with an empty body.
            _out.Send(103, new BigEndianByteBuffer());
        }

        private void BattleMessage(byte code, byte value)
        {
            BigEndianByteBuffer message = new BigEndianByteBuffer();
            message.WriteByte(code);
            message.WriteByte(value);
            _out.Send(100, message);
        }

        /// <summary>
        /// Each packet is a 2-byte big-endian length, then that many bytes: the key in [0..3], the
        /// opcode in [4..5], then the body. For example, a head of 0x00 0x0C gives a 12-byte rest.
        /// ReadExactly throws if the stream ends first.
        /// </summary>
        private byte[] Receive(short opcode)
        {
            NetworkStream stream = _tcp.GetStream();
            while (true)
            {
                byte[] head = new byte[2];
                stream.ReadExactly(head, 0, 2);
                byte[] rest = new byte[(head[0] << 8) | head[1]];
                stream.ReadExactly(rest, 0, rest.Length);
                if (((rest[4] << 8) | rest[5]) == opcode)
                {
                    // The key of the matched packet replaces the earlier one for all later sends.
                    _out.sessionKey = (rest[0] << 24) | (rest[1] << 16) | (rest[2] << 8) | rest[3];
                    return rest;
                }
            }
        }
    }
}
