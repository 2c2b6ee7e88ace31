/*
 * A Shape variant that keeps the base Update but draws its own outline. Line width scales with
 * size and is 25% wider for two sides. Points ease toward the corners, and the colour eases toward
 * the selected or normal colour.
 */
using UnityEngine;

public class Mirror : Shape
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

        for (int i = 0; i < corners.Length; i++)
        {
            // With one side, point 1 snaps to its corner moved 0.5 along z, instead of easing
            // there.
            if (sides == 1 && i == 1)
            {
                line.SetPosition(i, (Vector3)corners[i] + Vector3.forward * 0.5f);
            } else
            {
                line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] - line.GetPosition(i)) * 0.05f * (Time.deltaTime / 0.016f));
            }
        }
        line.startColor = Services.Visuals.LerpColor(line.startColor, selected ? Services.Visuals.selectedColor : Services.Visuals.shapeColor);
        line.endColor = line.startColor;
    }
}
