/*
 * Colour-scheme asset made from the Palette/List entry of the Create menu. Every colour starts as
 * opaque white, and Visuals serves the selected asset's colours through its properties.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "Data", menuName = "Palette/List", order = 1)]
public class Palette : ScriptableObject {
    public string objectName = "palette";
    public Color backgroundColor = new Color(1,1,1,1);
    public Color tileColor = new Color(1, 1, 1, 1);
    public Color shapeColor = new Color(1, 1, 1, 1);
    public Color selectedColor = new Color(1, 1, 1, 1);
    public Color connectorColor = new Color(1, 1, 1, 1);
    public Color filledColor = new Color(1, 1, 1, 1);
    public Color winColor = new Color(1, 1, 1, 1);
}
