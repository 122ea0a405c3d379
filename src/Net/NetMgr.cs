/*
 * Holds the network constants and a lazily created NetMgr singleton that owns at most one
 * NetSocket plus a static table from message id to handler. NetConnect replaces any existing
 * socket and NetClose drops it. NetSendMsg and DoFixUpdate forward to the socket only while one
 * exists and do nothing otherwise.
 */
using System.Collections.Generic;

namespace Net
{
    /// <summary>
    /// The 14-byte header size equals the four header fields MsgPack writes: 4 + 2 + 4 + 4.
    /// </summary>
    public class NetEnv
    {
		// 消息头大小
		public static int MSG_HEAD_LEN = 14;

		/// 发送数据的最大空间
		public static int MSG_SEND_LEN = 2048;

		/// 接收数据的最大空间
		public static int MSG_RECV_LEN = 2048;

		/// <summary>
		/// 101 lies outside both the send and receive id ranges defined below.
		/// </summary>
		public static ushort MSGID_DISCONNECT = 101;

		/// 发送消息ID规则
		/// </summary>
		public static int MSG_SEND_MINID = 10000;
		/// <summary>
		/// Ids sent by the client fall in 10000..19999, e.g. MSG_CL2LN_LOGINACCOUNT = 10101.
		/// </summary>
		public static int MSG_SEND_MAXID = 19999;

        /// 接收消息ID规则
        /// </summary>
		public static int MSG_RECV_MINID = 20000;
		/// <summary>
		/// Ids received from the server fall in 20000..29999, e.g. MSG_LN2CL_LOGINFAIL = 20102.
		/// </summary>
		public static int MSG_RECV_MAXID = 29999;
    }

    public class MSGID
    {
		/// <summary>
		/// 登录帐号
		/// </summary>
		public static ushort MSG_CL2LN_LOGINACCOUNT = 10101;

		/// 登录成功
		public static ushort MSG_LG2CL_LOGINFINISH = 20210;

		/// 登录失败
		public static ushort MSG_LN2CL_LOGINFAIL = 20102;


		/// 注册失败
		public static ushort MSG_LN2CL_REGISTERFAIL = 20104;

		/// 网关服务器IP地址和端口
		public static int MSG_LN2CL_GATEIPANDPORT = 20105;
    }

    public class NetMgr
    {
        /// <summary>
        /// The handler table is static, so registrations are shared by every NetMgr instance and
        /// persist across connections.
        /// </summary>
        private static NetMgr instance = null;

        /// <summary>
        /// 注册的消息列表<msgId, MsgHandlerDelegate>
        /// </summary>
        static Dictionary<int, MsgHandlerDelegate> RegisterMsgDict = new Dictionary<int, MsgHandlerDelegate>();

        /// <summary>
        /// socket实例
        /// </summary>
        private NetSocket netsocket;

        public static NetMgr Instance
        {
            get
            {
                // Created on first access with no locking.
                if (instance == null)
                {
                    instance = new NetMgr();
                }

                return instance;
            }
        }

        public void Init()
        {
        }
        
        /// <summary>
        /// 注册消息处理
        /// 每个逻辑单元一个
        /// </summary>
        public void RegisterMsgHandler(int msgid, MsgHandlerDelegate handler)
        {
            // A duplicate id is logged and the first handler is kept.
            if (RegisterMsgDict.ContainsKey(msgid))
            {
				Utils.Output.Error("the msgid has been registered! msgid={0}", msgid);
                return;
            }
            RegisterMsgDict.Add(msgid, handler);
        }

        public MsgHandlerDelegate GetMsgHandler(int msgid)
        {
            MsgHandlerDelegate d;
            // Unregistered ids give null rather than throwing.
            if (!RegisterMsgDict.TryGetValue(msgid, out d))
            {
                return null;
            }
            return d;
        }
        
        public void DoUpdate()
        {
            if (netsocket == null)
            {
                return;
            }
        }

        public void DoFixUpdate()
        {
            if (netsocket == null) {
                return;
            }

            netsocket.DoFixUpdate();
        }

		/// <summary>
		/// 连接服务器
		/// </summary>
		public bool NetConnect(string host, short port) {
			// Any previous socket is closed and replaced, so only one connection exists at a time.
			if (netsocket != null){
				NetClose();
			}
			
			netsocket = new NetSocket();
			return netsocket.Connect(host, port);
		}

        /// <summary>
        /// 关闭
        /// </summary>
        public void NetClose()
        {
            if (netsocket == null)
            {
                return;
            }
			
            // The reference is cleared after closing, so later sends and updates become no-ops
            // until NetConnect runs again.
            netsocket.Close();
            netsocket = null;
        }

        /// <summary>
        /// 发送消息，信息存储在MsgPack中
        /// </summary>
        public void NetSendMsg(MsgPack msg)
        {
            if (netsocket == null)
            {
                // Without a connection the message is silently dropped.
                return;
            }

            netsocket.SendMsg(ref msg);
        }
    }
}
