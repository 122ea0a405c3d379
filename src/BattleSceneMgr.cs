/*
 * Registers itself with GameMgr as "BattleSceneMgr" and forwards Awake, Start, Update and
 * OnDestroy by name.
 */
using UnityEngine;

/// <summary>
/// 战斗场景管理器(战斗界面)
/// </summary>
public class BattleSceneMgr : GameMgr
{
    void Awake()
    {
        Init("BattleSceneMgr");
        CallCacheMethod("Awake");
    }

    void Start()
    {
        CallCacheMethod("Start");
    }

    void Update()
    {
        CallCacheMethod("Update");
    }

    void OnDestroy()
    {
        CallCacheMethod("OnDestroy");
    }
}
