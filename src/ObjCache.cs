/*
 * Caches GameObjects under one parent object, in lists keyed by the path passed to GetObj, and
 * hands them out in the mode set by playMode. In Long mode several objects per path can be active
 * at once, and an inactive one is free for reuse. A timer callback makes objects inactive by
 * deactivating every cached object whose AudioSource is not playing. In Short mode each path has a
 * single object, and every request first deactivates all cached objects. ClearList cancels the
 * timer and destroys all cached objects, and GetLongObj registers the timer again on the next use.
 */
using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// 音效缓冲池
/// </summary>
public class ObjCache
{
    /// <summary>
    /// 缓存对象的父节点
    /// </summary>
    GameObject headObject;

    ObjectType objectType;

    /// <summary>
    /// 预制件的名字
    /// </summary>
    string prefabName;

    /// <summary>
    /// 定时器id.
    /// </summary>
    int AudioTimeId;

    /// <summary>
    /// 定时器回调, ClearList 之后再次使用时重新启动.
    /// </summary>
    System.Action hideSilent;

    //音效播放列表
    private Dictionary<string, List<object>> childPool = new Dictionary<string, List<object>>();

    public SoundPlayMode playMode = SoundPlayMode.Long;

    public ObjCache(string path, ObjectType type = ObjectType.GameObject)
    {
        if (headObject)
        {
            return;
        }
        objectType = type;
        // For AudioClip the constructor's path is ignored: every clone comes from one shared
        // player prefab, and the clip is chosen later by the path given to GetObj.
        switch (type)
        {
            case ObjectType.GameObject:
                prefabName = path;
                break;
            case ObjectType.AudioClip:
                prefabName = "Musics/EffectAudio";
                break;
            default:
                break;
        }

        // Every clone is parented to this object, and ClearList keeps it, so the cache stays
        // usable after clearing.
        headObject = new GameObject(prefabName);

        //定时器检测
        if (AudioTimeId == 0)
        {
            // The callback is kept in hideSilent so GetLongObj can register the same callback
            // again after ClearList cancels the timer. It reads an AudioSource from every cached
            // object, so each cached object needs one.
            AudioTimeId = Timer.Instance.AddTimer(0.1f, 0, 0, hideSilent = () =>
            {
                if (childPool.Count > 0)
                {
                    foreach (KeyValuePair<string, List<object>> kvp in childPool)
                    {
                        foreach (object obj in kvp.Value)
                        {
                            GameObject cached = obj as GameObject;
                            AudioSource audio = cached.GetComponent<AudioSource>();
                            if (!audio.isPlaying)
                            {
                                cached.SetActive(false);
                            }
                        }
                    }
                }
            });
        }
    }

    public GameObject GetObj(string path, float volume = 0.5f)
    {
        // Any playMode other than Short or Long yields null.
        switch (playMode)
        {
            case SoundPlayMode.Short:
                return GetShortObj(path);
            case SoundPlayMode.Long:
                return GetLongObj(path, volume);
            default:
                return null;
        }
    }

    /// <summary>
    /// Example: path "hit" has two clones, one still playing and one deactivated by the timer. The
    /// inactive one is reactivated with the new volume and returned. If both were still playing, a
    /// third clone is loaded and appended to the "hit" list.
    /// </summary>
    public GameObject GetLongObj(string path, float volume)
    {
        if (AudioTimeId == 0)
        {
            AudioTimeId = Timer.Instance.AddTimer(0.1f, 0, 0, hideSilent);
        }
        bool hasList = false;
        if (childPool.Count > 0 && childPool.ContainsKey(path))
        {
            hasList = true;
            List<object> tempList = childPool[path];
            foreach (object obj in tempList)
            {
                GameObject cached = obj as GameObject;
                if (!cached.activeSelf)
                {
                    cached.SetActive(true);
                    cached.GetComponent<AudioSource>().volume = volume;
                    return cached;
                }
            }
        }

        GameObject newClone = ResHelper.LoadPrefab( prefabName);

        newClone.transform.parent = headObject.transform;
        if (objectType == ObjectType.AudioClip)
        {
            var newAudioClip = ResHelper.LoadPrefab<AudioClip>(path, false);
            // When the clip cannot be loaded, the fresh clone is destroyed and null is returned,
            // so the pool is left unchanged.
            if (newAudioClip == null)
            {
                GameObject.Destroy(newClone);
                return null;
            }
            newClone.GetComponent<AudioSource>().clip = newAudioClip;
            newClone.GetComponent<AudioSource>().volume = volume;
        }

        // hasList is true only when the key already existed, so the Add in the else branch never
        // meets a duplicate key.
        if (hasList)
        {
            List<object> tempList = childPool[path];
            tempList.Add(newClone);
        }
        else
        {
            List<object> lis = new List<object>();
            lis.Add(newClone);
            childPool.Add(path, lis);
        }

        return newClone;
    }

    /// <summary>
    /// Deactivating every cached object first leaves only the returned one active. In this mode
    /// each path maps to one object, created once and then reused, and its volume is not changed on
    /// reuse.
    /// </summary>
    public GameObject GetShortObj(string path)
    {
        if (childPool.Count > 0)
        {
            foreach (KeyValuePair<string, List<object>> kvp in childPool)
            {
                foreach (object obj in kvp.Value)
                {
                    GameObject cached = obj as GameObject;
                    cached.SetActive(false);
                }
            }

            if (childPool.ContainsKey(path))
            {
                List<object> tempList = childPool[path];
                GameObject cached = tempList[0] as GameObject;
                cached.SetActive(true);
                return cached;
            }
        }

        GameObject newClone = ResHelper.LoadPrefab(prefabName);
        newClone.transform.parent = headObject.transform;

        if (objectType == ObjectType.AudioClip)
        {
            var newAudioClip = ResHelper.LoadPrefab<AudioClip>(path, false);
            newClone.GetComponent<AudioSource>().clip = newAudioClip;
        }
        List<object> lis = new List<object>();
        lis.Add(newClone);
        // This is reached only when path is not yet a key, so the Add cannot hit a duplicate.
        childPool.Add(path, lis);
        return newClone;
    }

    public void ClearList()
    {
        // GetLongObj starts the timer again when the cache is used after this.
        if (AudioTimeId != 0)
        {
            Timer.Instance.CancelTimer(AudioTimeId);
            AudioTimeId = 0;
        }
        // Destroys every cached object in all lists, then empties the dictionary; headObject
        // itself is kept.
        if (childPool.Count > 0)
        {
            foreach (KeyValuePair<string, List<object>> kvp in childPool)
            {
                foreach (object obj in kvp.Value)
                {
                    GameObject clone = obj as GameObject;
                    GameObject.Destroy(clone);
                }
            }
        }
        childPool.Clear();
    }
}
