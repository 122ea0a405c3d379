using UnityEngine;

public class MainSceneMgr : GameMgr
{
    void Awake()
    {
        // Awake runs after Init so the Lua Awake already sees transform, gameObj and curIns.
        Init("MainSceneMgr");
        CallMethod("Awake");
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

    void OnDestroy()
    {
        CallMethod("OnDestroy");
    }
}
