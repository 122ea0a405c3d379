/*
 * Background music plays on the object named "AudioSource", found by name on each call; effect and
 * UI sounds come from two ObjCache instances that are built on the first play call and dropped by
 * SourceReset. PlaydeleteClip plays on a new object of its own instead. Clips are loaded through
 * ResHelper.LoadPrefab, and a missing clip makes the call do nothing.
 */
using UnityEngine;
using Utils;

/// <summary>
/// 声音播放: 背景音乐放在 GameApp 保留的 "AudioSource" 对象上; 音效与界面音从 ObjCache 取对象播放,
/// 音效可以重叠 (SoundPlayMode.Long), 界面音同时只有一个 (SoundPlayMode.Short)。
/// </summary>
public class AudioHelper
{
    /// <summary>
    /// Stays null until the first PlayEffectClip, and SourceReset sets it back to null, so the next
    /// play call builds a new cache.
    /// </summary>
    static ObjCache effectCache;
    static ObjCache uiCache;

    static AudioSource MusicSource()
    {
        // GameObject.Find returns only active objects, so without an active "AudioSource" every
        // music call finds no source.
        GameObject go = GameObject.Find("AudioSource");
        return go == null ? null : go.GetComponent<AudioSource>();
    }

    /// <summary>
    /// 循环播放背景音乐
    /// </summary>
    public static void PlaySimpleClip(string url)
    {
        AudioSource source = MusicSource();
        AudioClip clip = ResHelper.LoadPrefab<AudioClip>(url, false);
        // If either the source or the clip is missing, the error is logged and the music already
        // playing is left as it is.
        if (source == null || clip == null)
        {
            Output.Error("PlaySimpleClip fail: ", url);
            return;
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
    }

    public static void PauseSimleClip()
    {
        AudioSource source = MusicSource();
        if (source != null)
        {
            source.Pause();
        }
    }

    public static void ContinueSimleClip()
    {
        AudioSource source = MusicSource();
        if (source != null)
        {
            source.UnPause();
        }
    }

    public static void PlayEffectClip(string url, float delay)
    {
        if (effectCache == null)
        {
            // The cache is built with the url of its first call; later calls with other urls reuse
            // this cache through GetObj(url).
            effectCache = new ObjCache(url, ObjectType.AudioClip);
            effectCache.playMode = SoundPlayMode.Long;
        }
        PlayFrom(effectCache, url, delay);
    }

    public static void PlayUIClip(string url, float delay)
    {
        if (uiCache == null)
        {
            uiCache = new ObjCache(url, ObjectType.AudioClip);
            uiCache.playMode = SoundPlayMode.Short;
        }
        PlayFrom(uiCache, url, delay);
    }

    static void PlayFrom(ObjCache cache, string url, float delay)
    {
        // GetObj can return null, and then no sound plays.
        GameObject go = cache.GetObj(url);
        if (go != null)
        {
            go.GetComponent<AudioSource>().PlayDelayed(delay);
        }
    }

    /// <summary>
    /// 在单独的对象上播放一次, delay 秒后销毁该对象
    /// </summary>
    public static void PlaydeleteClip(string url, float delay)
    {
        AudioClip clip = ResHelper.LoadPrefab<AudioClip>(url, false);
        if (clip == null)
        {
            return;
        }
        GameObject go = new GameObject(url);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        // The object is destroyed delay seconds after this call, whatever the clip's length.
        GameObject.Destroy(go, delay);
    }

    /// <summary>
    /// 停止背景音乐并清空缓存
    /// </summary>
    public static void SourceReset()
    {
        AudioSource source = MusicSource();
        if (source != null)
        {
            source.Stop();
        }
        if (effectCache != null)
        {
            effectCache.ClearList();
            effectCache = null;
        }
        if (uiCache != null)
        {
            uiCache.ClearList();
            uiCache = null;
        }
    }
}
