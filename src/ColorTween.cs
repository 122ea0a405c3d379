/*
 * Fades a SpriteRenderer's colour from its colour at construction towards a target colour, then
 * back and forth for loopCount fades before stopping.
 */
using UnityEngine;

public class ColorTween : SceneAction
{
    Color endcolor;
    SpriteRenderer render;
    Color baseColor;
    float progress;
    int loopCount;
    public ColorTween(float speed, Color color, int loopCount, GameObject go, ActionHandler handler):base(speed,go,handler)
    {
        this.endcolor = color;
        this.loopCount = loopCount;
        this.render = go.GetComponent<SpriteRenderer>();
        this.baseColor = this.render.color;
    }

    public override void PlayAction()
    {
        // speed is the seconds for one fade.
        progress += Time.deltaTime / speed;

        render.color = Color.Lerp(baseColor, endcolor, progress);

        // Color.Lerp clamps progress at 1, so the colours match once progress reaches 1 or more.
        // The ends then swap and the overshoot is kept, so a progress of 1.1 becomes 0.1.
        if (render.color == endcolor)
        {
            // A loopCount of 0 or less becomes -1 or lower here and never returns to 0, so the
            // fade never stops.
            loopCount--;
            if (loopCount != 0)
            {
                this.endcolor = baseColor;
                this.baseColor = render.color;
                progress--;
            }
            else
            {
                stop = true;
            }
        }
    }
}
