using UnityEngine;


public class SineTween : SceneAction
{
    //当前点Y位置
    private float posY;
    private float count;
    private float amplitude;//振幅
    private float palstance;//角速度
    //朝oran方向前进
    private int direction;

    private float basePosY;

    public SineTween(float speed,float palstance,float amplitude,int direction, GameObject go, ActionHandler handler) : base(speed, go, handler)
    {
        this.count = 0;//当前坐标点
        this.direction = direction;
        this.palstance = palstance;
        this.amplitude = amplitude;
        basePosY = target.transform.localPosition.y;
    }

    public override void PlayAction()
    {
        if (count >= 360f)//重置2π
        {
            count -= 360f;
        }
        //调节频率
        var tempAngle = 0.017444445f * speed;
        
        posY = Mathf.Sin(tempAngle * count) * amplitude;//振幅调节
        tempAngle *= Time.deltaTime * 50f;
        // A larger palstance advances the wave more slowly. A palstance of 0 makes count infinite.
        count += 1f / palstance * Time.deltaTime * 50f;
        // x drifts by a step scaled by speed and direction. y is set to basePosY plus the wave, not
        // added to the previous y. z is always forced to 0.
        target.transform.localPosition = new Vector3(target.transform.localPosition.x + tempAngle * direction, posY + basePosY, 0);
    }
}
