using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Net;
using Xunit;

public class NetTests
{
    [Fact]
    public void MsgPackRoundTripsThroughStream()
    {
        MsgPack send = new MsgPack(MSGID.MSG_CL2LN_LOGINACCOUNT);
        send.PushInt8(-3);
        send.PushInt16(1234);
        send.PushInt32(70000);
        send.PushInt64(1L << 40);
        send.PushFloat(1.5f);
        send.PushDouble(2.25);
        send.PushString("账号abc");
        send.PushString(null);
        send.Msg2Stream();

        byte[] bytes = send.GetByteList();
        Assert.Equal(send.msglen, System.BitConverter.ToUInt32(bytes, 0));
        Assert.Equal(MSGID.MSG_CL2LN_LOGINACCOUNT, System.BitConverter.ToUInt16(bytes, 4));
        // MsgEncrypt: the swapped halves of the length plus the swapped bytes of the id (0x2775).
        uint len = send.msglen;
        int check = (int)((len >> 16 | len << 16) + 0x7527u);
        Assert.Equal(check, System.BitConverter.ToInt32(bytes, 6));

        MsgPack recv = new MsgPack();
        recv.Stream2Msg(bytes, 0, send.msglen, send.msgid);
        Assert.Equal(-3, recv.GetInt8());
        Assert.Equal(1234, recv.GetInt16());
        Assert.Equal(70000, recv.GetInt32());
        Assert.Equal(1L << 40, recv.GetInt64());
        Assert.Equal(1.5f, recv.GetFloat());
        Assert.Equal(2.25, recv.GetDouble());
        Assert.Equal("账号abc", recv.GetString());
        Assert.Equal(string.Empty, recv.GetString());

        // A read instance used again takes the next message from its start.
        MsgPack next = new MsgPack(MSGID.MSG_CL2LN_LOGINACCOUNT);
        next.PushInt8(9);
        next.Msg2Stream();
        recv.Stream2Msg(next.GetByteList(), 0, next.msglen, next.msgid);
        Assert.Equal(9, recv.GetInt8());
    }

    /// <summary>
    /// A frame as the server writes it: the 14-byte header (length, id, two ints), then one string.
    /// </summary>
    static byte[] Frame(ushort id, string body, uint badLen = 0)
    {
        byte[] b = System.Text.Encoding.UTF8.GetBytes(body);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(badLen != 0 ? badLen : (uint)(16 + b.Length));
        w.Write(id);
        w.Write(0L);
        w.Write((short)b.Length);
        w.Write(b);
        return ms.ToArray();
    }

    static byte[] Join(params byte[][] frames)
    {
        return frames.SelectMany(f => f).ToArray();
    }

    /// <summary>
    /// Runs frames (GameApp.FixedUpdate polls the socket) until Lua has recorded count calls.
    /// </summary>
    static string RecUntil(List<string> seen, int count)
    {
        TestHost.FramesUntil(() =>
        {
            string r = LoginTests.Rec();
            if (r != string.Empty) seen.AddRange(r.Split(';'));
            return seen.Count >= count;
        });
        return string.Join(";", seen);
    }

    static Socket Connect(TcpListener listener)
    {
        Assert.True(NetMgr.Instance.NetConnect("127.0.0.1", (short)TestHost.PortOf(listener)));
        Socket peer = listener.AcceptSocket();
        peer.ReceiveTimeout = 3000;
        return peer;
    }

    static byte[] Receive(Socket peer, int count)
    {
        byte[] got = new byte[count];
        for (int n = 0; n < count; )
        {
            n += peer.Receive(got, n, count - n, SocketFlags.None);
        }
        return got;
    }

    [Fact]
    public void MessagesGoBothWaysAndPeerCloseIsSeen()
    {
        LoginTests.Boot(Platform.Official);
        TcpListener listener = TestHost.Listen();
        Socket peer = Connect(listener);
        MsgPack msg = new MsgPack(MSGID.MSG_CL2LN_LOGINACCOUNT);
        msg.PushString("hi");
        LuaReg.LuaSendMsg(msg);
        byte[] got = Receive(peer, 18);
        Assert.Equal(18u, System.BitConverter.ToUInt32(got, 0));
        Assert.Equal(MSGID.MSG_CL2LN_LOGINACCOUNT, System.BitConverter.ToUInt16(got, 4));
        Assert.Equal("hi", System.Text.Encoding.UTF8.GetString(got, 16, 2));

        // Two frames in one read both reach Lua, in order.
        List<string> seen = new List<string>();
        peer.Send(Join(Frame(20001, "a"), Frame(20002, "b")));
        Assert.Equal("recv 20001 a;recv 20002 b", RecUntil(seen, 2));

        // Frames split across reads, after the body's start and inside the header, are joined.
        seen.Clear();
        byte[] d = Frame(20004, "dddd"), e = Frame(20005, "e");
        peer.Send(Join(Frame(20003, "c"), d.Take(17).ToArray()));
        Assert.Equal("recv 20003 c", RecUntil(seen, 1));
        peer.Send(Join(d.Skip(17).ToArray(), e.Take(10).ToArray()));
        Assert.Equal("recv 20003 c;recv 20004 dddd", RecUntil(seen, 2));
        peer.Send(e.Skip(10).ToArray());
        Assert.Equal("recv 20003 c;recv 20004 dddd;recv 20005 e", RecUntil(seen, 3));

        // The peer closes.
        peer.Close();
        Assert.Equal("recv 20003 c;recv 20004 dddd;recv 20005 e;disc 0 0", RecUntil(seen, 4));

        // Pending data past the buffer is left unread; the fourth poll in a row disconnects.
        peer = Connect(listener);
        peer.Send(new byte[5000]);
        System.Threading.Thread.Sleep(200);
        for (int i = 0; i < 4; i++)
        {
            Assert.Null(Record.Exception(() => NetMgr.Instance.DoFixUpdate()));
        }
        Assert.Equal("disc 0 -1", LoginTests.Rec());
        peer.Close();
        listener.Stop();
    }

    [Fact]
    public void SendRefusesBadIdsAndLengthsAndConnectReplacesOldConnection()
    {
        TestHost.Reset();
        // No connection: the message is dropped.
        NetMgr.Instance.NetSendMsg(new MsgPack(10000));
        TcpListener listener = TestHost.Listen();
        Socket first = Connect(listener);
        Socket second = Connect(listener);
        Assert.Equal(0, first.Receive(new byte[1]));

        MsgPack tooLong = new MsgPack(10001);
        tooLong.msglen = 2049;
        MsgPack longest = new MsgPack(19999);
        longest.msglen = 2048;
        foreach (MsgPack m in new[] { new MsgPack(20000), tooLong, new MsgPack(10000), longest })
        {
            NetMgr.Instance.NetSendMsg(m);
        }
        // Only the last two went out: each is a bare 14-byte header.
        byte[] got = Receive(second, 28);
        Assert.Equal(10000, System.BitConverter.ToUInt16(got, 4));
        Assert.Equal(19999, System.BitConverter.ToUInt16(got, 18));
        NetMgr.Instance.NetClose();
        first.Close();
        second.Close();
        listener.Stop();
    }

    [Fact]
    public void ReceiverStopsReadingAtBadLengthOrId()
    {
        LoginTests.Boot(Platform.Official);
        TcpListener listener = TestHost.Listen();
        Socket peer = Connect(listener);
        // Each read is handled before the next is sent; what follows a bad frame in a read is lost.
        List<string> seen = new List<string>();
        peer.Send(Join(Frame(20003, "a"), Frame(20004, "b", 5), Frame(20005, "c")));
        RecUntil(seen, 1);
        peer.Send(Join(Frame(20006, "d"), Frame(19999, "e"), Frame(20007, "f")));
        RecUntil(seen, 2);
        peer.Send(Join(Frame(29999, "g"), Frame(30000, "h"), Frame(20008, "i")));
        RecUntil(seen, 3);
        TestHost.Frames(3);
        Assert.Equal("recv 20003 a;recv 20006 d;recv 29999 g", RecUntil(seen, 3));
        NetMgr.Instance.NetClose();
        peer.Close();
        listener.Stop();
    }
}
