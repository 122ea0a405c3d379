/*
 * Caches loaded assets by request path. LoadRes checks the cache, then objects taken from asset
 * bundles by InitAssetBundle, then Resources.Load, and stores each hit in resDict. CheckRecycle
 * drops entries that have not been read for RES_OUTOF_SECOND seconds. ResPreList preloads a list
 * of paths through the same cache and tracks a percentage.
 */
using System.Collections.Generic;

using Object = UnityEngine.Object;
using UnityEngine;
using System;
using System.IO;

namespace Utils
{
    public class ResMgr
    {
        /// <summary>
        /// 30 * 60 = 1800 seconds, so an entry not read for 30 minutes is dropped by CheckRecycle.
        /// </summary>
        public static int RES_OUTOF_SECOND = 30 * 60;

        private Dictionary<string, ResObj> resDict = new Dictionary<string, ResObj>();
        /// <summary>
        /// Keys are bundle file names without extension, filled by InitAssetBundle; each entry
        /// moves to resDict the first time it is loaded.
        /// </summary>
        private Dictionary<string, Object> assetDict = new Dictionary<string, Object>();

        private static ResMgr ins = null;
        public static ResMgr Instance
        {
            get
            {
                // Created lazily on first use, with no lock.
                if (ins == null)
                {
                    ins = new ResMgr();
                }
                return ins;
            }
        }

        public T LoadRes<T>(string path) where T : Object
        {
            // init res object
            ResObj obj;
            if (resDict.TryGetValue(path, out obj))
            {
                obj.SetActiveTime();
                // A cached object of a different type gives null through "as T".
                return obj.GetObj() as T;
            }

            // try load from asset bundle
            if (assetDict.Count > 0)
            {
                string[] path_arr = path.Split('/');
                // The lookup key is the last path segment in lower case. For example,
                // "UI/MainPanel" looks up "mainpanel".
                string mapkey = path_arr[path_arr.Length - 1].ToLower();
                Object ass;
                if (assetDict.TryGetValue(mapkey, out ass))
                {
                    obj = new ResObj(path, ass);
                    resDict.Add(path, obj);
                    // The entry leaves assetDict, so once CheckRecycle drops it from resDict, a
                    // later load falls through to Resources.Load.
                    assetDict.Remove(mapkey);
                    return obj.GetObj() as T;
                }
            }

            // try load from resources
            T back = Resources.Load<T>(path);
            if (back != null)
            {
                obj = new ResObj(path, back);
                resDict.Add(path, obj);
                return obj.GetObj() as T;
            }

            Output.Error("Error LoadRes Path:", path);
            return null;
        }

        public T AssetBundleLoad<T>(string path) where T : Object
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            // Loads the asset named after the file without extension. If LoadFromFile returns
            // null, the next line throws.
            T back = bundle.LoadAsset<T>(Path.GetFileNameWithoutExtension(path));
            bundle.Unload(false);
            return back;
        }

        public void InitAssetBundle(string path)
        {
            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            string mapkey = Path.GetFileNameWithoutExtension(path);
            if (bundle == null)
            {
                Output.Error("Error InitAssetBundle:", path);
                return;
            }
            Object obj = bundle.LoadAsset(mapkey);
            // Only objects whose exact type is GameObject are kept; a bundle with the same name
            // replaces an earlier one.
            if (obj != null && obj.GetType() == typeof(GameObject))
            {
                assetDict[mapkey] = obj;
            }
            else
            {
                Output.Error("Error InitAssetBundle:", path, mapkey, obj == null ? null : obj.GetType());
            }
            // Unload(false) frees the bundle but keeps the loaded object usable.
            bundle.Unload(false);
        }

        public void CheckRecycle()
        {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<string> recycleKeys = new List<string>();
            foreach (KeyValuePair<string, ResObj> kv in resDict)
            {
                ResObj res = kv.Value;
                if (res.IsRecycle())
                {
                    Output.Log("Res Recycle Path:", kv.Key);
                    recycleKeys.Add(kv.Key);
                }
            }
            foreach (string key in recycleKeys)
            {
                resDict.Remove(key);
            }
        }

        public void ClearAllRes()
        {
            // Clears only resDict; objects waiting in assetDict are kept.
            resDict.Clear();
        }
    }

    public class ResObj
    {
        string path;
        Object obj;
        DateTime activeTime;

        public ResObj(string path, Object obj)
        {
            this.path = path;
            this.obj = obj;
            activeTime = DateTime.Now;
        }

        public Object GetObj()
        {
            return obj;
        }

        public void SetActiveTime()
        {
            activeTime = DateTime.Now;
        }

        public bool IsRecycle()
        {
            if ((DateTime.Now - activeTime).TotalSeconds > ResMgr.RES_OUTOF_SECOND)
            {
                return true;
            }
            return false;
        }
    }

    public class ResPreList
    {
        List<string> pathList = new List<string>();
        int percent = 0;

        public void AddPath(string path)
        {
            pathList.Add(path);
        }

        public int GetPct()
        { return percent; }

        /// <summary>
        /// Loads each path synchronously through the cache. percent rounds up, so three paths give
        /// 34, 67 and 100; an empty list sets 100 at once.
        /// </summary>
        public void StartLoad()
        {
            if (pathList.Count == 0)
            {
                percent = 100;
                return;
            }
            for (int i = 0; i < pathList.Count; i++)
            {
                ResMgr.Instance.LoadRes<Object>(pathList[i]);
                percent = Mathf.CeilToInt((((float)(i + 1)) / pathList.Count) * 100);
            }
        }

        public void Reset()
        {
            pathList.Clear();
            percent = 0;
        }
    }
}
