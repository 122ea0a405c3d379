/*
 * Packs and unpacks binary network messages in a fixed-size buffer whose first MSG_HEAD_LEN bytes
 * hold a header of length, message id and two ints. An outgoing pack is built with the id
 * constructor, which creates only a writer and skips past the header; Push calls append the
 * payload, and Msg2Stream then writes the header. An incoming pack is built with the parameterless
 * constructor, which creates only a reader; Stream2Msg copies the received bytes in and skips the
 * header, so Get calls read the payload in the order it was written. Strings and arrays carry an
 * Int16 length prefix.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace Net
{
    public class MsgPack
    {
        /// <summary>
        /// The MemoryStream wraps this fixed array and cannot grow, so writing past MSG_SEND_LEN
        /// bytes throws NotSupportedException.
        /// </summary>
        private byte[] data = new byte[NetEnv.MSG_SEND_LEN];

		public uint msglen;
		public ushort msgid;
        public int arg1;
        public int arg2;

        public MemoryStream stream;
        private BinaryWriter writer;
        private BinaryReader reader;

		/// <summary>
		/// Reading-only pack: with no writer, Push and Msg2Stream cannot be used on it.
		/// </summary>
		public MsgPack() {
			stream = new MemoryStream(data);
			reader = new BinaryReader(stream);
		}
        
        public MsgPack(ushort id)
        {
            // Writing-only pack: with no reader, the Get methods cannot be used on it.
            stream = new MemoryStream(data);
            writer = new BinaryWriter(stream);

			/// 跳过消息头部
			stream.Position = NetEnv.MSG_HEAD_LEN;

            msgid = id;
        }

        public void Msg2Stream()
        {
			// The length counts the header too, e.g. a single PushInt32 leaves the position at 14
			// + 4 = 18.
			msglen = (uint)stream.Position;
			stream.Position = 0;
			
			// arg1 is derived from msglen and msgid, so it must be computed before the header is
			// written.
			MsgEncrypt();
			
			// Header layout: uint length (4), ushort id (2), arg1 (4), arg2 (4) = 14 bytes,
			// matching MSG_HEAD_LEN, written little-endian by BinaryWriter.
			WriteObject(msglen);
			WriteObject(msgid);
			WriteObject(arg1);
			WriteObject(arg2);
			
			writer.Flush();
        }

		/// <summary>
		/// 加密
		/// </summary>
		public void MsgEncrypt() {
			// Swaps the 16-bit halves of the length and the bytes of the id, then adds them, e.g.
			// msglen 20 gives 0x00140000 = 1310720, id 10101 (0x2775) gives 0x7527 = 29991, so
			// arg1 = 1340711.
			uint swappedLen = msglen >> 16 | msglen << 16;
            int swappedId = (ushort)(msgid >> 8 | msgid << 8);
            arg1 = (int)(swappedLen + swappedId);
		}

        public void Stream2Msg(byte[] d, int pos, uint len, ushort id)
        {
			msglen = len;
			msgid = id;
            // The header ints are zeroed here rather than parsed from the copied bytes.
            arg1 = 0;
            arg2 = 0;

            stream.Position = 0;
            // Copies len bytes starting at pos, header included, since reading then resumes at
            // MSG_HEAD_LEN; a len larger than the buffer throws.
            stream.Write(d, pos, (int)msglen);
            stream.Flush();

            stream.Position = NetEnv.MSG_HEAD_LEN;
        }

		/// <summary>
        /// 清除消息数据
        /// </summary>
        public void Reset(ushort id)
        {
			msgid = id;

			// Zeroes the whole buffer and returns to just past the header; msglen, arg1 and arg2
			// are left as they were.
			Array.Clear(data, 0, data.Length);
			stream.Position = NetEnv.MSG_HEAD_LEN;
		}

        public void Free()
        {
            if (writer != null)
                writer.Close();

            if (reader != null)
                reader.Close();

            // After Free the stream is null, so any further use of this pack throws
            // NullReferenceException.
            stream.Close();

            writer = null;
            reader = null;
            stream = null;
        }

        public byte[] GetByteList()
        {
            // A MemoryStream built over an array has that array's full length, so this returns all
            // MSG_SEND_LEN bytes, not just msglen.
            return stream.ToArray();
        }

        public sbyte GetInt8()
        {
            return reader.ReadSByte();
        }

		/// 获得16位
		/// </summary>
        public short GetInt16()
        {
            return reader.ReadInt16();
        }

		/// 获得32位
		/// </summary>
        public int GetInt32()
        {
            return reader.ReadInt32();
        }

		/// 获得float
		/// </summary>
        public float GetFloat()
        {
            return reader.ReadSingle();
        }

		/// 获得64位
		/// </summary>
        public long GetInt64()
        {
			return reader.ReadInt64();
        }

        public double GetDouble()
        {
            return reader.ReadDouble();
        }

        public string GetString()
        {
			// A zero or negative length prefix returns an empty string without reading further
			// bytes.
			Int16 len = reader.ReadInt16();
			if(len <=0) {
				return string.Empty;
			}
			
			byte[] buffer = reader.ReadBytes(len);
			return Encoding.UTF8.GetString(buffer);
        }

		/// 8位整型
		/// </summary>
		public void PushInt8(int d) {
			WriteObject((sbyte)d);
		}

		public void PushInt16(int d) {
			WriteObject((short)d);
		}

		/// 32位整型
		/// </summary>
		public void PushInt32(int d) {
			WriteObject(d);
		}

		/// 64位整型
		/// </summary>
		public void PushInt64(long d) {
			WriteObject(d);
		}

		/// 添加Bool
		/// </summary>
		public void PushBool(bool d) {
			WriteObject(d);
		}
		
		/// 单精度浮点型
		/// </summary>
		public void PushFloat(float d) {
			WriteObject(d);
		}
		
		/// 双精度浮点型
		/// </summary>
		public void PushDouble(double d) {
			WriteObject(d);
		}
		
		/// 添加字符串
		/// </summary>
		public void PushString(string s) {

			if (string.IsNullOrEmpty(s)) {
				// A null or empty string is written as a bare 0 length, which GetString reads back
				// as an empty string.
				writer.Write((Int16)0);
				return;
			}
			
			Byte[] b = Encoding.GetEncoding("UTF-8").GetBytes(s);
			// Strings longer than the payload space (2048 - 14 = 2034 bytes by default) are logged
			// and nothing is written, not even a length.
			if(b.Length > (NetEnv.MSG_SEND_LEN - NetEnv.MSG_HEAD_LEN)) {
				Utils.Output.Error("PushString max len {0}", b.Length);
				return;
			}
			
			writer.Write((Int16)b.Length);
			writer.Write(b);
		}

		/// <summary>
		/// 添加列表
		/// var array = new[]{ "a", "bb", "ccc" };
		/// </summary>
		public void PushList(object[] list) {

			// The element count is written as Int16, and each element then goes through
			// WriteObject.
			writer.Write((Int16)list.Length);
			for (int i=0,icnt=list.Length; i<icnt; ++i) {
				WriteObject(list[i]);
			}
		}
		
		/// 添加数组
		/// var array = new ArrayList(){ "a", "bb", "ccc"};
		/// </summary>
		public void PushArray(ArrayList list) {
			PushList(list.ToArray());
		}

		private bool WriteObject(object obj) {
			// Dispatch uses the exact runtime type, so subclasses or other numeric types fall to
			// the error branch, and a null object throws on GetType.
			Type type = obj.GetType();
			// 8位类型组
			if (type == typeof(sbyte)) {
				writer.Write((sbyte)obj);
			}
			else if (type == typeof(bool)) {
				writer.Write((bool)obj);
			}
			else if (type == typeof(byte)) {
				writer.Write((byte)obj);
			}
			// 16位类型组
			else if (type == typeof(Int16)) {
				writer.Write((Int16)obj);
			}
			else if (type == typeof(UInt16)) {
				writer.Write((UInt16)obj);
			}
			// 32位类型组
			else if (type == typeof(Int32)) {
				writer.Write((Int32)obj);
			}
			else if (type == typeof(UInt32)) {
				writer.Write((UInt32)obj);
			}
			else if (type == typeof(Single)) {
				writer.Write((Single)obj);
			}
			// 64位类型组
			else if (type == typeof(Int64)) {
				writer.Write((Int64)obj);
			}
			else if (type == typeof(Double)) {
				writer.Write((Double)obj);
			}
			else if (type == typeof(String)) {			
				PushString((String)obj);
			}
			// 列表
			else if (type == typeof(bool[])) {
				var array = (bool[])obj;
				writer.Write((Int16)array.Length);
				int i = 0, icnt = array.Length;
				for (; i<icnt; ++i) {
					writer.Write(array[i]);
				}
			}
			else if (type == typeof(byte[])) {
				var array = (byte[])obj;
				// byte arrays are written as an Int16 count followed by the raw bytes; the other
				// array branches write their elements one at a time.
				writer.Write((Int16)array.Length);
				writer.Write(array);
			}
			else if (type == typeof(Int16[])) {
				var array = (Int16[])obj;
				writer.Write((Int16)array.Length);
				int i=0,icnt=array.Length;
				for (;i<icnt;++i) {
					writer.Write(array[i]);
				}
			}
			else if (type == typeof(Int32[])) {
				var array = (Int32[])obj;
				writer.Write((Int16)array.Length);
				int i=0,icnt=array.Length;
				for (;i<icnt;++i) {
					writer.Write(array[i]);
				}
			}
			else if (type == typeof(float[])) {
				var array = (float[])obj;
				writer.Write((Int16)array.Length);
				int i=0,icnt=array.Length;
				for (;i<icnt;++i) {
					writer.Write(array[i]);
				}
			}
			else if (type == typeof(string[])) {
				var array = (String[])obj;
				writer.Write((Int16)array.Length);
				int i=0,icnt=array.Length;
				for (;i<icnt;++i) {
					PushString(array[i]);
				}
			}
			else if (type == typeof(ArrayList)) {
				PushArray((ArrayList)obj);
			}
			else {
				// Unsupported types are logged and nothing is written for them.
				Utils.Output.Error("WriteObject error type :{0}", type);
				return false;
			}
			
			return true;
		}
    }
}
