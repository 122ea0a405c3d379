/*
 * Exposes a flat set of static helpers that Lua scripts call as C.LuaReg to reach Unity objects,
 * timers, the network, resource loading and a platform SDK. Most methods forward one call to a
 * shared singleton or helper (Utils.Timer.Instance, NetMgr.Instance, Utils.ResHelper,
 * Utils.UIHelper), and the class keeps no fields of its own. The timer helpers wrap a Lua function
 * in a C# closure that logs a LuaScriptException instead of letting it escape the timer. Several
 * helpers walk a GameObject hierarchy recursively. The account helpers first set
 * GameDefine.OperateValue and then schedule ResetGame through a one-shot timer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using Net;

public class LuaReg {

	//// <summary>
	/// 主要是用于 lua中设置 enable
	/// 
	/// examples:
	///   C.LuaReg.SetEnabled(obj:GetComponent("Behaviour"), true);
	/// </summary>	
	public static void SetEnabled(UnityEngine.Behaviour obj, bool value) {
		obj.enabled = value;
	}

	public static bool IsNull(UnityEngine.Object obj) {
		// UnityEngine.Object overloads ==, so an object that has been destroyed but is still
		// referenced also returns true here, which a plain Lua nil check would not detect.
		return obj == null;
	}

	/// <summary>
	/// 执行 GC
	/// </summary>
	public static void GCMemory() {
		// Forces a blocking collection of the managed heap only, so calling it during gameplay can
		// stall a frame.
		GC.Collect();
	}

	public static void ResMgrClearAll() {
		Utils.ResMgr.Instance.ClearAllRes();
	}

	///////////////////////////////////////////////////////////////////////////////////////

	public static string LoadJsonFileExt(string path) {
		// The path is appended to the run path with no separator added, so callers pass it
		// relative to that root; a missing file is logged and gives null, while other read errors
		// propagate as exceptions.
		string fpath = LuaHelp.AppRunPath() + path;
		if (File.Exists(fpath) == false) {
			Utils.Output.Error("load json config file fail! path: ", fpath);
			return null;
		}			
		return File.ReadAllText(fpath);
	}

	public static void LuaSendMsg(MsgPack msg) {
		NetMgr.Instance.NetSendMsg(msg);
	}

	public static int GetFileModTv(string filepath) {
		// Files are looked up under the Lua folder of the run path, e.g. "ui/main.lua" becomes run
		// path + "Lua/ui/main.lua".
		string strFilePath = LuaHelp.AppRunPath() + "Lua/" + filepath;
		FileInfo fileInf = new FileInfo(strFilePath); 
		if(false == fileInf.Exists) {
			Utils.Output.Error("GetFileModTv Not Exists file: ", strFilePath); 
			// A missing file is logged and reported as 0 instead of a timestamp.
			return 0;
		}
		
		// LastWriteTime is in local time, matching GetCurTimetv, which also converts DateTime.Now.
		DateTime filetime = fileInf.LastWriteTime;
		return LuaHelp.DateTime2Int(filetime);
	}

	/// <summary>
	/// 增加定时器
	/// </summary>
	/// <returns>timer ID</returns>
	public static int addTimer(float interval, int count, float start, LuaInterface.LuaFunction luafunc, params object[] args) {
		// Without a Lua function nothing is scheduled and 0 is returned.
		if (luafunc == null) {
			return 0;
		}
		// The args array is captured once and the same array is passed on every firing. Only
		// LuaScriptException is caught and logged; other exception types leave the callback.
		int timerid = Utils.Timer.Instance.AddTimer(interval, count, start, () => {
			try {
				luafunc.Call(args);
			} catch (LuaInterface.LuaScriptException e) {
				Utils.Output.Error("error addTimer call lua func!!" + e.Message);
			}
		});
		return timerid;
	}

	/// <summary>
	/// 增加定时器 delta
	/// </summary>
	/// <returns>timer ID</returns>
	public static int addDeltaTimer(float interval, int count, float start, LuaInterface.LuaFunction luafunc, params object[] args) {
		if (luafunc == null) {
			return 0;
		}
		// Same wrapping as addTimer, but it is registered through AddDeltaTimer instead of
		// AddTimer.
		int timerid = Utils.Timer.Instance.AddDeltaTimer(interval, count, start, () => {
			try {
				luafunc.Call(args);
			} catch (LuaInterface.LuaScriptException e) {
				Utils.Output.Error("error addTimer call lua func!!" + e.Message);
			}
		});
		return timerid;
	}

	/// <summary>
	/// 设置为定点时间定时器
	/// </summary>
	public static void setFixTimer(int tid) {
		Utils.Timer.Instance.SetFixTimer(tid);
	}

	/// <summary>
	/// 取消定时器
	/// </summary>
	public static void cancelTimer(int tid) {
		Utils.Timer.Instance.CancelTimer(tid);
	}
	public static void cancelAllTimer() {
		Utils.Timer.Instance.CancelAllTimer();
	}

    /// <summary>
    /// 暂停定时器
    /// </summary>
    public static void pauseTimer(int tid)
    {
        Utils.Timer.Instance.PauseTimer(tid);
    }

    /// <summary>
    /// 恢复定时器
    /// </summary>
    public static void recoverTimer(int tid)
    {
        Utils.Timer.Instance.RecoverTimer(tid);
    }

    public static void pauseAllTimer()
    {
        Utils.Timer.Instance.PauseAllTimer();
    }

    public static void recoverAllTimer()
    {
        Utils.Timer.Instance.RecoverAllTimer();
    }

	public static int LuaTime2Int(DateTime time) {
		return LuaHelp.DateTime2Int(time);
	}

	public static DateTime LuaInt2Time(int d) {
		return LuaHelp.Int2DateTime(d);
	}

	public static int GetCurTimetv() {
		// Uses local time, so the value is comparable with GetFileModTv results and the
		// LuaTime2Int conversion.
		return LuaHelp.DateTime2Int(DateTime.Now);
	}

	///////////////////////////////////////////////////////////////////////////////////////

	public static bool LuaNetConnect(string ip, short port) {
		// The port is a short, so only values up to 32767 can be passed; NetConnect closes any
		// existing socket before opening the new one.
		return NetMgr.Instance.NetConnect(ip, port);
	}

	public static void LuaNetClose() {
		NetMgr.Instance.NetClose();
	}

	/////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 加载资源
	/// </summary>
	public static GameObject LoadPrefab(string path) {
		return Utils.ResHelper.LoadPrefab(path);
	}

	public static UnityEngine.Object LoadObject(string path) {
		return Utils.ResHelper.LoadObject(path);
	}
	
	/// <summary>
	/// 实例化对象
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject obj) {
		return GameObject.Instantiate(obj);
	}
	
	/// <summary>
	/// 创建实例化资源
	/// </summary>
	public static GameObject CreatePrefab(string path) {
		return Utils.ResHelper.LoadPrefab(path, true);
	}
	
	/// <summary>
	/// 加载AB文件
	/// </summary>
	public static GameObject LoadAssetBundleFile(string path) {
		// The asset name is taken from the file name, e.g. "bundles/panel.ab" loads the asset
		// "panel".
		AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
		string name = Path.GetFileNameWithoutExtension(path);
		
		// The as-cast yields null when the named asset is not a GameObject.
		GameObject retobj = assetbundle.LoadAsset(name)as GameObject;
		// Unload(false) frees the bundle but keeps the objects already loaded from it, so the
		// returned object stays valid.
		assetbundle.Unload(false);
		return retobj;
	}
	
	public static GameObject FindUIRoot() {
		// Requires an active UIRoot in the scene; with none, reading gameObject throws.
		return GameObject.FindObjectOfType<UIRoot>().gameObject;
	}
	
	/// <summary>
	/// vec 从世界坐标到本地坐标(针对客户端本地坐标系)
	/// </summary>
	public static Vector4 TransformWorldToLocal(GameObject go, Vector4 worldPosition) {
		Matrix4x4 matrix = go.transform.worldToLocalMatrix;
		// With w = 1 the vector transforms as a point (translation applied); with w = 0 it
		// transforms as a direction.
		return matrix * worldPosition;
	}
	
	/// <summary>
	/// 增加LuaBehaviour
	/// </summary>
	public static LuaBehaviour AddLuaBehaviour(GameObject go) {
		return go.AddComponent<LuaBehaviour>();
	}

	public static LuaComponent AddLuaComponent(GameObject go) {
		return go.AddComponent<LuaComponent>();
	}

	public static Collider2D AddComponent_Collider2D(GameObject go) {
		// Adds a BoxCollider2D and returns it as the base Collider2D type.
		return go.AddComponent<BoxCollider2D>();
	}
	
	public static BoxCollider2D AddComponent_BoxCollider2D(GameObject go) {
		return go.AddComponent<BoxCollider2D>();
	}

	public static CircleCollider2D AddComponent_CircleCollider2D(GameObject go) {
		return go.AddComponent<CircleCollider2D>();
	}
	
	public static SpriteRenderer AddComponent_SpriteRenderer(GameObject go) {
		return go.AddComponent<SpriteRenderer>();
	}
	
	public static Rigidbody2D AddComponent_Rigidbody2D(GameObject go) {
		return go.AddComponent<Rigidbody2D>();
	}

	public static HingeJoint2D AddComponent_HingeJoint2D(GameObject go) {
		return go.AddComponent<HingeJoint2D>();
	}
	
	/// <summary>
	/// 新增组件
	/// </summary>
	public static TweenPosition AddComponent_TweenPosition(GameObject go) {
		return go.AddComponent<TweenPosition>();
	}

	public static UICamera GetComponent_Camera(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UICamera>(go, path);
	}

	public static UIButton GetComponent_Button(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UIButton>(go, path);
	}

	public static UIInput GetComponent_Input(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UIInput>(go, path);
	}
	public static Animator GetComponent_Animator(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<Animator>(go, path);
	}
	public static UISprite GetComponent_UISprite(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UISprite>(go, path);
	}

	public static UIToggle GetComponent_UIToggle(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UIToggle>(go, path);
	}

	public static UILabel GetComponent_UILabel(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UILabel>(go, path);
	}

	public static UISlider GetComponent_UISlider(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UISlider>(go, path);
	}

	public static UIGrid GetComponent_UIGrid(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UIGrid>(go, path);
	}
		
	public static UIInput GetComponent_UIInput(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UIInput>(go, path);
	}
	
	public static UITweener GetComponent_UITweener(GameObject go, string path) {
		return Utils.UIHelper.GetComponent<UITweener>(go, path);
	}
	
	public static float GetDeltaTime() {
		return Time.deltaTime;
	}

	public static Sprite LoadSprite(string path) {
		return Utils.ResHelper.LoadPrefab<Sprite>(path);
	}

	public static Sprite LoadAllSprite(string path, string spriteName) {
		// Loads every sprite stored at the path, such as the slices of one texture, and returns
		// the first whose name matches, or null; the load is repeated on each call.
		Sprite[] s = Resources.LoadAll<Sprite>(path);
		foreach (Sprite i in s) {
			if (i.name == spriteName) {
				return i;
			}
		}
		return null;
	}

	/// 获取 ArrayList 的值，给 lua 使用
	/// </summary>
	public static Sprite GetArrayListValue (ArrayList list, int index) {
		// Throws InvalidCastException if the element is not a Sprite, and
		// ArgumentOutOfRangeException for an index outside the list.
		return (Sprite)list[index];
	}

	public static object HashtableGetValue (Hashtable hashtable, string key) {
		return hashtable[key];
	}

	public static void SetItweenEaseType(Hashtable hashtable, int easetype) {
		// The int is cast to the enum without a range check, and Hashtable.Add throws if
		// "easetype" is already present, unlike SetHashtableValue, which overwrites.
		hashtable.Add("easetype",(iTween.EaseType)easetype);
	}
	
	public static ArrayList GetMeshRenderersToParent(GameObject parent) {
		ArrayList list = new ArrayList();
		// GetComponentsInChildren includes the parent itself and, by default, skips inactive
		// objects.
		MeshRenderer[] v = parent.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer t in v) {
			list.Add(t);
		}
		return list;
	}
	
	public static MeshRenderer GetMeshRendererToList(ArrayList list, int index) {
		return (MeshRenderer)list[index];
	}
	
	public static ArrayList GetRenderersToParent(GameObject parent) {
		ArrayList list = new ArrayList();
		Renderer[] v = parent.GetComponentsInChildren<Renderer>();
		foreach (Renderer t in v) {
			list.Add(t);
		}
		return list;
	}

	public static Renderer GetRendererToList(ArrayList list, int index) {
		return (Renderer)list[index];
	}

	public static Sprite GetSprite(string path) {
		return Utils.ResHelper.LoadPrefab<Sprite>(path);
	}

	public static void SetChildsToLayer(GameObject parent, string layerName) {
		// Covers the parent and every active descendant; the layer is looked up by name again for
		// each object.
		Transform[] v = parent.GetComponentsInChildren<Transform>();
		foreach (Transform t in v) {
			t.gameObject.layer = LayerMask.NameToLayer(layerName);
		}
	}

	public static void DelayToDestroy(GameObject obj, float second) {
		GameObject.Destroy(obj, second);
	}

	public static void SetSpriteFill(UISprite sprite, float value) {
		sprite.fillAmount = value;
	}

	/// 隐藏子节点渲染组件
	/// </summary>
	public static void HideChildsRender(GameObject parent) {
		// Renderers are disabled rather than deactivated, so their objects keep running; inactive
		// children are not reached.
		Renderer[] v = parent.GetComponentsInChildren<Renderer>();
		foreach (Renderer t in v) {
			t.enabled = false;
		}
	}

	/// 隐藏子节点
	/// </summary>
	public static void HideChildsNode(GameObject parent) {
		// Only direct children are deactivated; deeper nodes become inactive in the hierarchy
		// through their parent without their own flag changing.
		foreach (Transform t in parent.transform) {
			t.gameObject.SetActive(false);
		}
	}


	public static void ResumeParticle(GameObject parent) {
		// Stops the particle system on this node, then recurses into every child, so the whole
		// subtree is stopped.
		ParticleSystem p = parent.GetComponent<ParticleSystem>();
		if (p != null) {
			p.Stop();
		}

		if (parent.transform.childCount > 0) {
			foreach (Transform child in parent.transform) {
				ResumeParticle(child.gameObject);
			}
		}
	}

	public static void PlayParticle(GameObject parent) {
		// Plays this node's particle system, then recurses so every descendant with a
		// ParticleSystem plays too.
		ParticleSystem p = parent.GetComponent<ParticleSystem>();
		if (p != null) {
			p.Play();
		}
		
		if (parent.transform.childCount > 0) {
			foreach (Transform child in parent.transform) {
				PlayParticle(child.gameObject);
			}
		}
	}


	public static void RecoveryUI(GameObject parent) {
		UIEventListener u = parent.GetComponent<UIEventListener>();
		if (u != null) {
			// Destroy only takes effect after the current frame's update, so the handlers are
			// cleared first to keep them from firing in the meantime.
			u.onClick = null;
			u.onPress = null;
			GameObject.Destroy(u);
		}
		
		if (parent.transform.childCount > 0) {
			foreach (Transform child in parent.transform) {	
				RecoveryUI(child.gameObject);
			}
		}
	}

	public static void ResetGame()
	{
		// The order is: mark resource loading complete, ask Lua's SceneMgr to switch to the login
		// scene, then close the connection.
		PackRes.loadStep = RES_STEP.RES_STEP_COMPLETE;

		LuaHelp.CallMethod("SceneMgr", "SwitchScene", SceneEnum.LOAD_SCENE, GameDefine.SCENE_LOGIN);
		
		NetMgr.Instance.NetClose();
	}

	/// 切换账号
	/// </summary>
	public static void SwitchAccount()
	{		
		GameDefine.OperateValue = PlatformOperate.SwitchAccount;

		// Fires once (count 1) with start 0.1 and interval 5, so ResetGame runs from the timer
		// callback rather than inside this call.
		Utils.Timer.Instance.AddTimer(5f,1,0.1f,() => {			
			try {
				ResetGame();
			} catch (LuaInterface.LuaScriptException e) {
				Utils.Output.Error("error addTimer call lua func!!" + e.Message);
			}
		});
	}

	/// 退出账号
	/// </summary>
	public static void LogOut()
	{
		GameDefine.OperateValue = PlatformOperate.LogOut;
		
		// Same deferred ResetGame as SwitchAccount; only the OperateValue recorded beforehand
		// differs.
		Utils.Timer.Instance.AddTimer(5f,1,0.1f,() => {			
			try {
				ResetGame();
			} catch (LuaInterface.LuaScriptException e) {
				Utils.Output.Error("error addTimer call lua func!!" + e.Message);
			}
		});
	}

	/// 重连服务器
	/// </summary>
	public static void ReConnect()
	{
		GameDefine.OperateValue = PlatformOperate.ReConnect;
		
		// Same deferred ResetGame as SwitchAccount; only the OperateValue recorded beforehand
		// differs.
		Utils.Timer.Instance.AddTimer(5f,1,0.1f,() => {			
			try {
				ResetGame();
			} catch (LuaInterface.LuaScriptException e) {
				Utils.Output.Error("error addTimer call lua func!!" + e.Message);
			}
		});
	}

	/// <summary>
	/// 提交额外游戏数据
	/// </summary>
	public static void SubmitExtraGameData(int dataType,string roleId,string roleLv,string roleName,int serverId,string serverName,int moneyNum)
	{
		// Only on the Joy platform are the values copied into JoyExtraGameData and submitted; on
		// any other platform the call does nothing.
		if (GameDefine.PlatformValue == Platform.Joy) {
			JoyExtraGameData data = new JoyExtraGameData();
			data.dataType = dataType;
			data.roleID = roleId;
			data.roleLevel = roleLv;
			data.roleName = roleName;
			data.serverID = serverId;
			data.serverName = serverName;
			data.moneyNum = moneyNum;
			
			JoySDKInterface.Instance.SubmitGameData(data);
		}
	}	

	public static void SetSkeletonAnimatorLayer(GameObject parent, string layerName, int orderInLayer) {
		// Requires a MeshRenderer on the object itself, not on its children.
		MeshRenderer m = parent.GetComponent<MeshRenderer> ();
		m.sortingLayerName = layerName;
		m.sortingOrder = orderInLayer;
	}

	public static Hashtable SetHashtableValue(Hashtable table, string key, object value) {
		// The indexer adds or overwrites the key, and the same table is returned so calls can be
		// chained from Lua.
		table [key] = value;
		return table;
	}
}
