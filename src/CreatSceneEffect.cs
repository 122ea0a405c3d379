/*
 * A lazily created singleton that loads scene effect objects by name through one ObjCache per
 * name. It places each effect at a target's position plus an offset and can parent it to the
 * target. When destroyTime is 0 it also starts the effect's Animator or ParticleSystem.
 * GetEffectTime reads how long an Animator-driven effect runs. The constructor is private, so all
 * use goes through Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatSceneEffect 
{
    Dictionary<string, ObjCache> effectCache = new Dictionary<string, ObjCache>();
    const string PATH = "Effect/SceneEffect/";

    private static CreatSceneEffect instance;

    public Dictionary<string, ObjCache> EffectCache
    {
        get { return effectCache; }
    }

    int[] notificationList;

    CreatSceneEffect() 
    {

    }
    public static CreatSceneEffect Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CreatSceneEffect();
            }
            return instance;
        }
    }

    public int[] NotificationList
    {
        get { return notificationList; }
    }
    public void OnRegister()
    {

    }

    public void OnRemove(bool isDestory)
    {

    }

    public GameObject CreatEffect(string effectName, GameObject target, bool bound,float destroyTime = 0, Vector3 deviant = default(Vector3))
    {
        bool isLoadInstance = false;
        GameObject effect;
        float time = 0;
        // The asset path repeats the name as both folder and object, so the name Spark gives
        // Effect/SceneEffect/Spark/Spark.
        string path = PATH + effectName + "/" + effectName;
        // A cache is created only for the first request of a name, and every later request for
        // that name reuses it.
        if (!effectCache.ContainsKey(effectName))
        {
            ObjCache objCache = new ObjCache(path, ObjectType.GameObject);
            effectCache[effectName] = objCache;
        }
        effect = effectCache[effectName].GetObj(path, 0.5f);

        // The world position is set before parenting, and Transform.parent keeps the world
        // position, so the offset still holds after binding.
        effect.transform.position = target.transform.position + deviant;
        if (bound)
        {
            effect.transform.parent = target.transform;
        }

        if (destroyTime==0)
        {
            // When an effect has both components, the Animator is chosen and the particle system
            // is not started here.
            if (effect.GetComponent<Animator>() != null)
            {
                effect.GetComponent<Animator>().Play(0);
                isLoadInstance = true;
            }
            else if (effect.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem temp = effect.GetComponent<ParticleSystem>();
                //持续发射时时间 duration
                time = temp.duration;
                //prewarm 执行以下粒子才会运动 playonawake默认打勾 但只在进入游戏时触发一次 故
                temp.Play();
                isLoadInstance = false;
            }
        }
        else if(destroyTime == -1)
        {
            isLoadInstance = true;
        }
        else
        {
            time = destroyTime;
        }

        return effect;
    }

    public float GetEffectTime(GameObject effect)
    {
       Animator animator =  effect.GetComponent<Animator>();
       // The effect needs an Animator whose controller holds at least one clip. Only the first
       // clip's length is returned.
       return animator.runtimeAnimatorController.animationClips[0].length; 
    }
}
