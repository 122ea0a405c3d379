/*
 * Keeps one TCP connection to a game server and exchanges length-framed messages with it. Connect
 * opens a blocking socket and SendMsg writes each serialized message straight to it. Reading
 * happens only when DoFixUpdate calls HandleRecvMsg, which reads whatever bytes are waiting into
 * one shared buffer, splits them into frames and passes each one to the Lua "gamemgr" handler. A
 * frame cut off at the end of a read stays at the front of the buffer, with its size in recvLeft,
 * until the next call completes it. A send or receive failure tells Lua through ShowDisconnect and
 * then calls Close, which nulls the socket so that later calls return at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Diagnostics;

namespace Net
{
    public class NetSocket
    {
        private Socket socket;
        private Thread threadrecv;
        private volatile bool isstop;
        private volatile bool isconnect = false;
        //For RecvMsg
        private byte[] buffer = new byte[NetEnv.MSG_RECV_LEN];
        private volatile Queue<MsgPack> msgqueue = new Queue<MsgPack>();
        //SocketErrorCount
        private int socketErrCount = 0;
        // Bytes of a frame that a read ended in the middle of, kept at the start of buffer.
        private int recvLeft = 0;

        public bool Connect(string host, short port)
        {
            Utils.Output.Log("Net Connect:", host, port);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            // IPAddress.Parse accepts only a literal address, not a host name, and its
            // FormatException is not caught here.
            IPAddress address = IPAddress.Parse(host);
            IPEndPoint endPoint = new IPEndPoint(address, port);
            try
            {
                // Blocks until the connection succeeds or fails; on failure Close resets the state
                // and false is returned.
                socket.Connect(endPoint);
                isstop = false;
                return true;
            }
            catch (SocketException ex)
            {
                Utils.Output.Error("socket connect error !!! host:" + host + " port:" + port + "code:" + ex.ErrorCode.ToString());
                Close();
                return false;
            }
        }

        private void SetSocketOpt()
        {
        }

        private void ShowDisconnect(int code)
        {
            Utils.Output.Log("Show NetSocket OnDisconnect Code:", code);
            // The code passed to Lua is -1 when too many bytes were waiting, 0 when the peer
            // closed, and otherwise the socket error code.
            LuaHelp.CallMethod("gamemgr", "OnDisConnect", new object[] { 0, code });
        }

        public void Close()
        {
            // Close may be called repeatedly, since a second call finds socket already null.
            if (socket == null) return;
            Utils.Output.Log("Net Close");
            try
            {
                socket.Close();
            }
            catch (SocketException ex)
            {
                Utils.Output.Error("close socket error code:", ex.ErrorCode);
            }
            isstop = true;
            // Dropping any kept partial frame stops old bytes from being joined to data from a new
            // connection.
            recvLeft = 0;
            socket = null;

        }

        public void SendMsg(ref MsgPack msg)
        {
            if (socket == null) return;
            if (msg.msgid < NetEnv.MSG_SEND_MINID || msg.msgid > NetEnv.MSG_SEND_MAXID)
            {
                Utils.Output.Error("error send msg id : " + msg.msgid);
                return;
            }
            if (msg.msglen > NetEnv.MSG_SEND_LEN)
            {
                Utils.Output.Error("error send msg maxlen : " + msg.msglen);
                return;
            }
            // Serializes the message first, and the first msglen bytes of its byte list are what
            // get sent.
            msg.Msg2Stream();
            Utils.Output.Log("send msgid --->" + msg.msgid.ToString() + " len: " + msg.msglen.ToString());
            try
            {
                socket.Send(msg.GetByteList(), (int)msg.msglen, SocketFlags.None);
                // The error counter is shared with the receive side, so a good send also clears
                // the oversize count.
                socketErrCount = 0;
            }
            catch (SocketException ex)
            {
                Utils.Output.Error("SocketException SendMsg ErrorCode:", ex.ErrorCode);
                ShowDisconnect(ex.ErrorCode);
                Close();
            }
        }

        public void HandleRecvMsg()
        {
            if (socket == null) return;
            // A closed peer leaves nothing available but reads as ready, and Receive then gives 0.
            if (!socket.Connected || (socket.Available <= 0 && !socket.Poll(0, SelectMode.SelectRead))) return;
            // Nothing is read while more bytes are waiting than the buffer can hold. Each such
            // call adds one to socketErrCount, so calls 1 to 3 just return and the 4th disconnects
            // with -1, unless a good send or receive resets the counter in between.
            if (socket.Available > buffer.Length)
            {
                Utils.Output.Error("socket available size:", socket.Available);
                socketErrCount++;
                if (socketErrCount > 3)
                {
                    ShowDisconnect(-1);
                    Close();
                }
                return;
            }

            int recvLen = 0;
            try
            {
                // Only the space after the kept partial frame is cleared, because that frame must
                // stay in front of the new bytes.
                Array.Clear(buffer, recvLeft, buffer.Length - recvLeft);
                recvLen = socket.Receive(buffer, recvLeft, Math.Min(socket.Available, buffer.Length - recvLeft), SocketFlags.None);
                if (recvLen == 0)
                {
                    Utils.Output.Error("Socket Disconect Recvlen == 0");
                    ShowDisconnect(0);
                    Close();
                    return;
                }
            }
            catch (SocketException ex)
            {
                Utils.Output.Error("SocketException RecvMsg ErrorCode:", ex.ErrorCode);
                ShowDisconnect(ex.ErrorCode);
                Close();
                return;
            }
            if (recvLen <= 0) return;

            socketErrCount = 0;
            // leftSize counts the unparsed bytes that start at offset, which begins at 0.
            long leftSize = recvLen + recvLeft;
            recvLeft = 0;
            int offset = 0;
            while (leftSize >= NetEnv.MSG_HEAD_LEN)
            {
                // The header is read in machine byte order as a 4-byte length, a 2-byte id and two
                // 4-byte values. The length covers the header too, which is why the body ends at
                // offset plus msgLen minus MSG_HEAD_LEN.
                uint msgLen = BitConverter.ToUInt32(buffer, offset);
                offset += 4;
                ushort msgId = BitConverter.ToUInt16(buffer, offset);
                offset += 2;
                int reserved1 = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                int reserved2 = BitConverter.ToInt32(buffer, offset);
                offset += 4;
                if (msgLen < NetEnv.MSG_HEAD_LEN || msgLen > NetEnv.MSG_RECV_LEN)
                {
                    Utils.Output.Error("error recv msg len : " + msgLen);
                    // recvLeft is already 0, so returning here throws away the rest of this read.
                    return;
                }
                // The rest of this frame comes in a later read.
                if (msgLen > leftSize)
                {
                    // Steps back to the start of the header so that the whole partial frame gets
                    // kept. For example, with 50 bytes and a 20-byte first frame, 30 are left at
                    // offset 20; if the next header claims 40, offset returns to 20 and those 30
                    // bytes are kept.
                    offset -= NetEnv.MSG_HEAD_LEN;
                    break;
                }
                if (msgId < NetEnv.MSG_RECV_MINID || msgId > NetEnv.MSG_RECV_MAXID)
                {
                    Utils.Output.Error("error recv msg id : " + msgId);
                    return;
                }
                MsgPack msg = new MsgPack();
                msg.Stream2Msg(buffer, offset - NetEnv.MSG_HEAD_LEN, msgLen, msgId);
                leftSize -= msgLen;
                offset += (int)msgLen - NetEnv.MSG_HEAD_LEN;
                Utils.Output.Log("recv msgid <---" + msg.msgid.ToString() + " length: " + msg.msglen.ToString());

                Stopwatch watch = new Stopwatch();
                watch.Start();
                // The Lua handler runs at once, before the next frame is parsed, and the login
                // screen steps below run only after it returns.
                LuaHelp.CallMethod("gamemgr", "lua_msg_recv", new object[] { msg.msgid, msg });
                if (msg.msgid == MSGID.MSG_LG2CL_LOGINFINISH)
                {
                    GameObject loginScene = GameObject.Find("LoginScene");
                    GameObject.Destroy(loginScene);
                }
                else if (msg.msgid == MSGID.MSG_LN2CL_LOGINFAIL)
                {
                    LoginViewMgr.HidenWait();
                }
                else if (msg.msgid == MSGID.MSG_LN2CL_REGISTERFAIL)
                {
                    LoginViewMgr.HidenWait();
                }
                watch.Stop();
                TimeSpan cost = watch.Elapsed;
                // Logs any frame whose handling took 50 ms or more.
                if (cost.TotalMilliseconds >= 50d)
                {
                    Utils.Output.Log("MSG COST HIGH : msgid:" + msg.msgid.ToString() + " ms:" + cost.TotalMilliseconds.ToString());
                }
            }
            // A trailing partial frame moves to the start of the buffer, and the next read is
            // appended to it.
            if (leftSize != 0)
            {
                Utils.Output.Error("error recv msg leftsize:", leftSize);
                Array.Copy(buffer, offset, buffer, 0, leftSize);
                // Array.Copy handles the overlapping move, and the next HandleRecvMsg reads in
                // after these recvLeft bytes.
                recvLeft = (int)leftSize;
            }
        }

        /// <summary>
        /// This is the only place HandleRecvMsg is called, so how fast messages arrive depends on
        /// how often the fixed update runs.
        /// </summary>
        public void DoFixUpdate()
        {
            HandleRecvMsg();
        }

        public void DoUpdate()
        {
        }
    }
}
