using UnityEngine;

public class LoadingSceneMgr : GameMgr
{
    void Awake()
    {
        // Init runs in Awake so the Lua table is bound before Start calls into it.
        Init("LoadingScene");
    }

    // Use this for initialization
    void Start()
    {
        CallMethod("Start");
    }

    // Update is called once per frame
    void Update()
    {
        CallMethod("Update");
    }
}
