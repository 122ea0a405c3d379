/*
 * Loads assets through ResMgr's cache and can return a fresh Instantiate copy instead of the
 * cached asset. The generic LoadPrefab defaults to no copy; the GameObject and Object forms
 * default to a copy. When nothing is found, each returns null without instantiating.
 */
using System;

using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine;


namespace Utils
{
    // 提供给外部的接口
    public class ResHelper
    {
        public static T LoadPrefab<T>(string path, bool instance = false) where T : Object
        {
            T back = ResMgr.Instance.LoadRes<T>(path);
            if (instance && back != null)
            {
                return Object.Instantiate(back);
            }
            return back;
        }

        public static GameObject LoadPrefab(string path, bool instance=true)
        {
            GameObject back = ResMgr.Instance.LoadRes<GameObject>(path);
            if (instance && back != null)
            {
                return Object.Instantiate(back);
            }
            return back;
        }

        public static Object LoadObject(string path, bool instance = true)
        {
            Object back = ResMgr.Instance.LoadRes<Object>(path);
            if (instance && back != null)
            {
                return Object.Instantiate(back);
            }
            return back;
        }
    }
}
