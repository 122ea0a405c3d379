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
    }
}
