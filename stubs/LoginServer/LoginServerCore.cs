// Stand-in for the game's login server: a plain TCP server on 127.0.0.1 that speaks the client's
// frame format (src/Net/NetSocket.cs, src/Net/MsgPack.cs). It answers MSG_CL2LN_LOGINACCOUNT and
// records every login it reads. No engine types here: tests compile this file in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// One MSG_CL2LN_LOGINACCOUNT as received: the platform byte, then every string in push order
/// (server version, device text, MAC, UDID, account, then the SDK fields).
/// </summary>
public class LoginRecord
{
    public int Platform;
    public List<string> Fields = new List<string>();

    public string Account { get { return Fields.Count > 4 ? Fields[4] : string.Empty; } }

    /// <summary>
    /// What follows the account: HMSdk sends session and user name, JoySdk channel and token.
    /// </summary>
    public List<string> SdkFields { get { return Fields.Count > 5 ? Fields.GetRange(5, Fields.Count - 5) : new List<string>(); } }

    public override string ToString()
    {
        return "platform=" + Platform + " account=" + Account + " fields=[" + string.Join("|", Fields) + "]";
    }
}

public class LoginServer
{
    public const int HEAD_LEN = 14;
    public const int MAX_LEN = 2048;
    public const ushort MSG_CL2LN_LOGINACCOUNT = 10101;
    public const ushort MSG_LG2CL_LOGINFINISH = 20210;
    public const ushort MSG_LN2CL_LOGINFAIL = 20102;

    private TcpListener listener;
    private volatile bool stopped;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private readonly List<LoginRecord> logins = new List<LoginRecord>();

    public int Port { get; private set; }

    /// <summary>
    /// Raised on the client's thread after the reply has been sent.
    /// </summary>
    public event Action<LoginRecord> LoginReceived;

    /// <summary>
    /// Copy of the logins received so far, oldest first.
    /// </summary>
    public List<LoginRecord> Logins
    {
        get { lock (logins) return new List<LoginRecord>(logins); }
    }

    /// <summary>
    /// Listens on 127.0.0.1:port and returns the port. Port 0 picks a free one below 32768,
    /// because the client casts the port to short.
    /// </summary>
    public int Start(int port)
    {
        if (port != 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }
        else
        {
            int first = new Random().Next(20000, 32000);
            for (int p = first; listener == null; p = p >= 32767 ? 10000 : p + 1)
            {
                try
                {
                    listener = new TcpListener(IPAddress.Loopback, p);
                    listener.Start();
                }
                catch (SocketException)
                {
                    listener = null;
                    if (p + 1 == first) throw;
                }
            }
        }
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Thread t = new Thread(AcceptLoop);
        t.IsBackground = true;
        t.Start();
        return Port;
    }

    public void Stop()
    {
        stopped = true;
        if (listener != null) listener.Stop();
        lock (clients)
        {
            foreach (TcpClient c in clients) c.Close();
            clients.Clear();
        }
    }

    /// <summary>
    /// Blocks until at least count logins have arrived or the time is up; true when they have.
    /// </summary>
    public bool WaitForLogins(int count, int timeoutMs)
    {
        DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        lock (logins)
        {
            while (logins.Count < count)
            {
                int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0 || !Monitor.Wait(logins, left)) return logins.Count >= count;
            }
            return true;
        }
    }

    private void AcceptLoop()
    {
        while (!stopped)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (clients) clients.Add(client);
            Thread t = new Thread(() => ClientLoop(client));
            t.IsBackground = true;
            t.Start();
        }
    }

    private void ClientLoop(TcpClient client)
    {
        byte[] buf = new byte[MAX_LEN * 2];
        int count = 0;
        try
        {
            NetworkStream ns = client.GetStream();
            while (!stopped)
            {
                int n = ns.Read(buf, count, buf.Length - count);
                if (n <= 0) break;
                count += n;
                // Every whole frame in the buffer is handled; a partial one waits for more bytes.
                int offset = 0;
                while (count - offset >= HEAD_LEN)
                {
                    uint msglen = BitConverter.ToUInt32(buf, offset);
                    ushort msgid = BitConverter.ToUInt16(buf, offset + 4);
                    if (msglen < HEAD_LEN || msglen > MAX_LEN) throw new IOException("bad frame length " + msglen);
                    if (count - offset < msglen) break;
                    if (msgid == MSG_CL2LN_LOGINACCOUNT)
                        HandleLogin(ns, buf, offset + HEAD_LEN, (int)msglen - HEAD_LEN);
                    offset += (int)msglen;
                }
                Buffer.BlockCopy(buf, offset, buf, 0, count - offset);
                count -= offset;
            }
        }
        catch (Exception)
        {
        }
        lock (clients) clients.Remove(client);
        client.Close();
    }

    private void HandleLogin(NetworkStream ns, byte[] buf, int start, int len)
    {
        LoginRecord rec = new LoginRecord();
        int end = start + len, pos = start;
        if (pos < end) rec.Platform = (sbyte)buf[pos++];
        // Strings: int16 length then UTF-8; a length of zero or less is an empty string.
        while (end - pos >= 2)
        {
            int n = BitConverter.ToInt16(buf, pos);
            pos += 2;
            if (n <= 0) { rec.Fields.Add(string.Empty); continue; }
            if (n > end - pos) break;
            rec.Fields.Add(Encoding.UTF8.GetString(buf, pos, n));
            pos += n;
        }

        if (rec.Account.Length > 0)
            Send(ns, MSG_LG2CL_LOGINFINISH, rec.Account);
        else
            Send(ns, MSG_LN2CL_LOGINFAIL, "account is empty");

        lock (logins)
        {
            logins.Add(rec);
            Monitor.PulseAll(logins);
        }
        Action<LoginRecord> h = LoginReceived;
        if (h != null) h(rec);
    }

    /// <summary>
    /// One frame with a single string body; the header is filled as MsgPack.Msg2Stream does.
    /// </summary>
    private static void Send(NetworkStream ns, ushort msgid, string s)
    {
        byte[] b = Encoding.UTF8.GetBytes(s);
        uint msglen = (uint)(HEAD_LEN + 2 + b.Length);
        uint kv_m = msglen >> 16 | msglen << 16;
        int kv_i = (ushort)(msgid >> 8 | msgid << 8);
        int arg1 = (int)(kv_m + kv_i);

        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(msglen);
        w.Write(msgid);
        w.Write(arg1);
        w.Write(0);
        w.Write((short)b.Length);
        w.Write(b);
        w.Flush();
        ns.Write(ms.GetBuffer(), 0, (int)ms.Length);
    }
}
