/*
 * Loads JSON config tables from Unity Resources and offers static readers that turn named fields
 * of one JSON entry into typed values. LoadConfig gets the asset text through LoadJsonConfig, then
 * hands each array element in order to the virtual Parse, which a subclass overrides to fill its
 * fields with the Read helpers. All readers work from the field's text, so a value may be stored
 * as a JSON number or as a numeric string.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Utils;

namespace GameCore
{
    public class CConfig
    {
        #region inherit

        public virtual void Parse(LitJson.JsonData data)
        { }

        #endregion inherit

        #region load

        public void LoadConfig(string path)
        {
            List<LitJson.JsonData> cfg = LoadJsonConfig(path);
            // LoadJsonConfig has already logged the failure, so Parse is never called.
            if (cfg == null)
                return;
            foreach (LitJson.JsonData data in cfg)
            {
                Parse(data);
            }
        }

        public List<LitJson.JsonData> LoadJsonConfig(string path)
        {
            Object obj = Resources.Load(path);
            TextAsset asset = (TextAsset)obj;
            // Resources.Load gives null when nothing exists at the path, and the cast keeps it
            // null.
            if (asset == null)
            {
                Output.Error("load json config file fail! path={0}", path);
                return null;
            }

            // The text must be a JSON array, and each element becomes one list item and one later
            // Parse call.
            List<LitJson.JsonData> cfg = LitJson.JsonMapper.ToObject<List<LitJson.JsonData>>(asset.text);

            return cfg;
        }

        #endregion load

        #region read

        public static bool ReadBool(LitJson.JsonData data, string name)
        {
            // Only the exact text 1 is true, so 0, 2 or true all read as false.
            return data[name].ToString() == "1";
        }

        public static int ReadInt32(LitJson.JsonData data, string name)
        {
            // Text that is not a whole number throws FormatException, and a number outside the
            // type's range throws OverflowException, as in every integer reader here.
            return int.Parse(data[name].ToString());
        }

        public static short ReadInt16(LitJson.JsonData data, string name)
        {
            return short.Parse(data[name].ToString());
        }

        public static sbyte ReadSByte(LitJson.JsonData data, string name)
        {
            return sbyte.Parse(data[name].ToString());
        }

        public static byte ReadByte(LitJson.JsonData data, string name)
        {
            return byte.Parse(data[name].ToString());
        }

        public static string ReadString(LitJson.JsonData data, string name)
        {
            return data[name].ToString();
        }

        public static long ReadInt64(LitJson.JsonData data, string name)
        {
            return long.Parse(data[name].ToString());
        }

        /// <summary>
        /// Config files write "1.5" whatever the device's decimal separator: a JSON number is taken
        /// as parsed, and text is read with the invariant culture.
        /// </summary>
        public static float ReadSingle(LitJson.JsonData data, string name)
        {
            // An integer JSON value such as 2 is not IsDouble, so its text 2 is parsed below.
            if (data[name].IsDouble)
                return (float)(double)data[name];
            return float.Parse(data[name].ToString(), CultureInfo.InvariantCulture);
        }

        public static List<int> ReadIntList(LitJson.JsonData data, string name)
        {
            // "1,,2" splits to 1, empty, 2, and the empty piece is skipped to give [1, 2]; an
            // empty field gives an empty list.
            string[] strs = data[name].ToString().Split(',');
            List<int> list = new List<int>();
            for (int i = 0; i < strs.Length; ++i)
            {
                if (strs[i] == string.Empty)
                    continue;
                list.Add(int.Parse(strs[i]));
            }
            return list;
        }

        public static List<short> ReadShortList(LitJson.JsonData data, string name)
        {
            // Empty pieces are not skipped here, so an empty field or a doubled comma makes
            // short.Parse throw.
            string[] strs = data[name].ToString().Split(',');
            List<short> list = new List<short>();
            for (int i = 0; i < strs.Length; ++i)
            {
                list.Add(short.Parse(strs[i]));
            }
            return list;
        }

        public static List<float> ReadFloatList(LitJson.JsonData data, string name)
        {
            string[] strs = data[name].ToString().Split(',');
            List<float> list = new List<float>();
            for (int i = 0; i < strs.Length; ++i)
            {
                // With the invariant culture, "0.5,1.25" gives [0.5, 1.25] on any device.
                list.Add(float.Parse(strs[i], CultureInfo.InvariantCulture));
            }
            return list;
        }

        public static List<string> ReadStringList(LitJson.JsonData data, string name)
        {
            // Empty pieces are kept, so "a,,b" gives a, empty, b, and an empty field gives one
            // empty string.
            string[] strs = data[name].ToString().Split(',');
            List<string> list = new List<string>();
            for (int i = 0; i < strs.Length; ++i)
            {
                list.Add(strs[i]);
            }
            return list;
        }

        public static void ReadDictionaryKeyStringValueString(LitJson.JsonData data, string name, Dictionary<string, string> dict)
        {
            // Entries are split by | and key from value by a comma, so "a,1|b,2" maps a to 1 and b
            // to 2.
            string[] strs = data[name].ToString().Split('|');
            for (int i = 0; i < strs.Length; ++i)
            {
                string[] keyValue = strs[i].Split(',');
                // A piece without a comma is skipped, and text after a second comma is dropped, so
                // "a,b,c" maps a to b.
                if (keyValue.Length > 1)
                {
                    // A repeated key is overwritten, so the last entry wins; dict is filled in
                    // place and is not cleared first.
                    if (dict.ContainsKey(keyValue[0]))
                    {
                        dict[keyValue[0]] = keyValue[1];
                    }
                    else
                    {
                        dict.Add(keyValue[0], keyValue[1]);
                    }
                }
            }
        }

        public static void ReadDictionaryKeyIntValueString(LitJson.JsonData data, string name, Dictionary<int, string> dict)
        {
            string[] strs = data[name].ToString().Split('|');
            for (int i = 0; i < strs.Length; ++i)
            {
                string[] keyValue = strs[i].Split(',');
                if (keyValue.Length > 1)
                {
                    // The key is parsed as an int, so a non-numeric key throws FormatException.
                    if (dict.ContainsKey(int.Parse(keyValue[0])))
                    {
                        dict[int.Parse(keyValue[0])] = keyValue[1];
                    }
                    else
                    {
                        dict.Add(int.Parse(keyValue[0]), keyValue[1]);
                    }
                }
            }
        }

        public static void ReadDictionaryKeyStringValueInt(LitJson.JsonData data, string name, Dictionary<string, int> dict)
        {
            string[] strs = data[name].ToString().Split('|');
            for (int i = 0; i < strs.Length; ++i)
            {
                string[] keyValue = strs[i].Split(',');
                if (keyValue.Length > 1)
                {
                    if (dict.ContainsKey(keyValue[0]))
                    {
                        dict[keyValue[0]] = int.Parse(keyValue[1]);
                    }
                    else
                    {
                        dict.Add(keyValue[0], int.Parse(keyValue[1]));
                    }
                }
            }
        }

        public static void ReadDictionaryKeyIntValueInt(LitJson.JsonData data, string name, Dictionary<int, int> dict)
        {
            string[] strs = data[name].ToString().Split('|');
            for (int i = 0; i < strs.Length; ++i)
            {
                string[] keyValue = strs[i].Split(',');
                // Both sides are parsed, so "1,10|2,20|1,30" yields {1: 30, 2: 20}.
                if (keyValue.Length > 1)
                {
                    if (dict.ContainsKey(int.Parse(keyValue[0])))
                    {
                        dict[int.Parse(keyValue[0])] = int.Parse(keyValue[1]);
                    }
                    else
                    {
                        dict.Add(int.Parse(keyValue[0]), int.Parse(keyValue[1]));
                    }
                }
            }
        }

        #endregion read
    }
}
