using UnityEngine;
using LitJson;

/// <summary>
/// Receives the Joy SDK's answers. The Java side sends them to the GameObject named
/// CALLBACK_NAME (GameObject.SendMessage(method, text)), and each one is handed on to the
/// matching JoySDKInterface.Instance delegate, when one is set.
/// </summary>
public class JoySDKCallback : MonoBehaviour
{
    public const string CALLBACK_NAME = "JoySDKCallback";

    private static JoySDKCallback _instance;

    private class ResultData
    {
        public int code;
        public string msg;
    }

    /// <summary>
    /// Creates the callback object once (it survives scene loads) and starts the SDK.
    /// </summary>
    public static JoySDKCallback InitCallback()
    {
        if (_instance == null)
        {
            GameObject callback = new GameObject(CALLBACK_NAME);
            DontDestroyOnLoad(callback);
            _instance = callback.AddComponent<JoySDKCallback>();
            // The Java side learns here which object its answers go to.
            JoySDKInterface.Instance.Init();
        }
        return _instance;
    }

    //登录成功，json为JoyLoginResult
    public void OnLoginSuc(string json)
    {
        JoyLoginResult result = JsonMapper.ToObject<JoyLoginResult>(json);
        if (JoySDKInterface.Instance.OnLoginSuc != null)
        {
            JoySDKInterface.Instance.OnLoginSuc(result);
        }
    }

    //注销成功
    public void OnLogout(string msg)
    {
        if (JoySDKInterface.Instance.OnLogout != null)
        {
            JoySDKInterface.Instance.OnLogout();
        }
    }

    //其他结果 {"code":JoyCode, "msg":"..."}
    public void OnResult(string json)
    {
        ResultData data = JsonMapper.ToObject<ResultData>(json);
        if (JoySDKInterface.Instance.OnResult != null)
        {
            JoySDKInterface.Instance.OnResult(data.code, data.msg);
        }
    }
}
