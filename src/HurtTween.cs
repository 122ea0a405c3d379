using Utils;
using UnityEngine;

public class HurtTween : SceneAction
{
    Material baseMaterial;
    Material hurtMaterial;

    SpriteRenderer render;
    int loopCount;
    float delayTime;

    public HurtTween(float speed, int loopCount, GameObject target, ActionHandler handler) : base(speed,target,handler)
    {
        hurtMaterial = ResHelper.LoadPrefab<Material>("Effect/Materials/Hurt", false);
        render = target.GetComponent<SpriteRenderer>();
        this.loopCount = loopCount;
    }

    /// <summary>
    /// Swaps the renderer's material with the held one every speed seconds, so the sprite flashes.
    /// An odd loopCount ends on the hurt material and an even one on the original.
    /// </summary>
    public override void PlayAction()
    {
        delayTime += Time.deltaTime;
        if (delayTime > speed)
        {
            loopCount--;
            baseMaterial = render.material;
            render.material = hurtMaterial;
            hurtMaterial = baseMaterial;
            if (loopCount != 0)
            {

                delayTime = 0;
            }
            else
            {
                stop = true;
            }
        }
        
    }
}
