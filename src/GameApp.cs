/*
 * Boots the game from a root object that persists across scenes. Awake sets up logging, the frame
 * rate, PackRes and the Timer, network and command systems. Start keeps the root, the camera's
 * parent, the UI root and the audio object across scene loads. On mobile or with DebugHotFix it
 * loads the logo scene and checks for resource updates, finishing in OnCheckResOver; otherwise it
 * reads the local version, starts Lua and loads the login scene. IsInitOk gates every per-frame
 * tick until LuaMgr.Init has run.
 */
using UnityEngine;
using LuaInterface;
using UnityEngine.UI;
using Utils;
using Net;
using UnityEngine.SceneManagement;

//------------------------------------------------------------
public class GameApp : MonoBehaviour
{
    /// <summary>
    /// Set to this GameObject in Awake and null until then.
    /// </summary>
    public static GameObject Instance = null;

    private PackRes packres = null;
    private GameObject console = null;
    /// <summary>
    /// Static, so any code can read it; it is false from Awake until Lua has started, and false
    /// again on quit.
    /// </summary>
    public static bool IsInitOk = false;
    //------------------------------------------------------------
    void Awake()
    {
		IsInitOk = false;

        Output.Init(LuaHelp.AppLogPath());
        Output.Log("GameApp Awake");

		// Stops the device screen from dimming or sleeping while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if(Application.isMobilePlatform){
            Application.targetFrameRate = GameDefine.MAX_FPS_MOBILE;
        }else{
            Application.targetFrameRate = GameDefine.MAX_FPS;
        }
        packres = gameObject.AddComponent<PackRes>();
        
        LogRunInfo();
        
        Instance = gameObject;
		Timer.Instance.Init();
		NetMgr.Instance.Init();
        CmdHelper.Init();
        
        Output.Log("GameApp Awake2");
    }

    //------------------------------------------------------------
    void Start()
    {
        Output.Log("GameApp Start");
        
		// Called on a component, DontDestroyOnLoad keeps the whole GameObject, and with it
		// PackRes, alive across scene loads.
		GameObject.DontDestroyOnLoad(this);
        GameObject.DontDestroyOnLoad(Camera.main.transform.parent);
        GameObject.DontDestroyOnLoad(UIHelper.GetUIRoot());
        GameObject.DontDestroyOnLoad(GameObject.Find("AudioSource"));

		if (Application.isMobilePlatform || GameDefine.DebugHotFix) {
			SceneManager.LoadScene(GameDefine.SCENE_LOGO);
			// OnCheckResOver runs once the update check reports completion, and only then does Lua
			// start.
			packres.CheckUpdateRes(OnCheckResOver);
		} else {
			packres.ReadCurVerion();

			LuaMgr.Instance.Init();
            IsInitOk = true;
			// Marks loading as complete directly, because this branch skips the update step.
			PackRes.loadStep = RES_STEP.RES_STEP_COMPLETE;
			SceneManager.LoadScene(GameDefine.SCENE_LOGIN);
		}
    }
    public void OnCheckResOver(){
		// loadStep reads RES_STEP_LOADLUA for the duration of LuaMgr.Init, then RES_STEP_COMPLETE,
		// before the ticks are enabled.
		PackRes.loadStep = RES_STEP.RES_STEP_LOADLUA;
		Output.Log("OnCheckResOver....................");
		LuaMgr.Instance.Init();
		PackRes.loadStep = RES_STEP.RES_STEP_COMPLETE;
        IsInitOk = true;
    }

    //------------------------------------------------------------
    void Update()
    {
		// Until initialisation ends, Lua and the Timer receive no updates, so nothing runs against
		// an unstarted Lua state.
		if(IsInitOk == false){
			return;
		}

        LuaMgr.Instance.DoUpdate();
        Timer.Instance.DoUpdate();
    }

    //------------------------------------------------------------
    void LateUpdate()
    {
		if(IsInitOk == false){
			return;
		}
        
        LuaMgr.Instance.DoLateUpdate();
    }

    //------------------------------------------------------------
    void FixedUpdate()
    {
		if(IsInitOk == false){
			return;
		}
        // On each fixed step the network updates first, then the Timer, then Lua.
        NetMgr.Instance.DoFixUpdate();
		Timer.Instance.DoFixUpdate();
		LuaMgr.Instance.DoFixUpdate();
    }

    //------------------------------------------------------------
    void OnApplicationQuit()
    {
        Output.Log("GameApp exit");
		IsInitOk = false;
		// The network is closed on quit and again in OnDestroy.
		NetMgr.Instance.NetClose();
    }

    void OnDestroy()
    {
		Output.Log("GameApp Destroy");
		NetMgr.Instance.NetClose();
    }

    void InitConsole()
    {
        // Outside DebugMode the console panel is never created.
        if (!GameDefine.DebugMode)
            return;
		
        console = LuaReg.CreatePrefab("Common/Panel");
        Transform DestTransform = GameObject.Find("UI Root").transform;
		console.transform.parent = DestTransform;
        console.transform.localScale = Vector3.one;
        // The panel starts hidden and is kept across scene loads.
        console.gameObject.SetActive(false);
        GameObject.DontDestroyOnLoad(console);
    }
	

    /// <summary>
    /// Writes the debug flag, the platform, the run, resource and log paths, and the resolved Lua
    /// entry script path to the app log.
    /// </summary>
    private void LogRunInfo(){
        Output.Log("DebugMode:", GameDefine.DebugMode);
        Output.Log("Platform:", Application.platform);
        Output.Log("AppRunPath:", LuaHelp.AppRunPath());
        Output.Log("AppResPath:", LuaHelp.AppResPath());
        Output.Log("AppLogPath:", LuaHelp.AppLogPath());
        Output.Log("loadLuaPath:", Util.LuaPath("Game/gamemgr.lua"));
    }

}
