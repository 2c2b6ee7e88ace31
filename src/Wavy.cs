/*
 * A Shape variant whose DrawShape eases every point toward its corner each frame and never sets
 * the grown flag or snaps into place. It blends toward selectedColor or tileColor and does not
 * widen one-sided shapes.
 */
using UnityEngine;

public class Wavy : Shape
{
    protected override void Update()
    {
        base.Update();
    }

    protected override void DrawShape()
    {
        line.startWidth = size * Services.Visuals.shapeWidth;
        if (sides == 2)
        {
            line.startWidth *= 1.25f;
        }
        line.endWidth = line.startWidth;
        // No grown check here, so the points keep easing toward the corners every frame.
        for (int i = 0; i < corners.Length; i++)
        {
            if (sides == 1 && i == 1)
            {
                line.SetPosition(i, (Vector3)corners[i] + Vector3.forward * 0.5f);
            }
            else
            {

            line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] - line.GetPosition(i)) * 0.05f * (Time.deltaTime / 0.016f));
            }
        }
        line.startColor = Services.Visuals.LerpColor(line.startColor, (selected) ? Services.Visuals.selectedColor : Services.Visuals.tileColor);
        line.endColor = line.startColor;
    }
}
