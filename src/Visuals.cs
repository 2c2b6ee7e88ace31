/*
 * Serves the active palette's colours and builds the palette picker. Every colour property reads
 * palettes[which], so which must be a valid index into palettes. Initialize spawns one
 * PaletteButton per palette and tells each its index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Visuals : MonoBehaviour {

    public bool armorProgression;
    public List<Palette> palettes;
    public List<bool> palettesUnlocked;
    public int which = 0;
    public int highestPalette = 0;
    public int rank;
    public List<int> whenUnlock;
    public Palette palette {
        get {
            return palettes[which];
        }
    }
    public Color backgroundColor {
        get {
            return palette.backgroundColor;
        }
    }
    public Color tileColor {
        get {
            return palette.tileColor;
        }
    }
    public Color shapeColor {
        get {
            return palette.shapeColor;
        }
    }
    public Color selectedColor {
        get {
            return palette.selectedColor;
        }
    }
    public Color connectorColor {
        get {
            return palette.connectorColor;
        }
    }
    public Color filledColor {
        get {
            return palette.filledColor;
        }
    }
    public GameObject paletteButtonPrefab;
    public void Initialize() {
        for (int i = 0; i < palettes.Count; i++) {
            PaletteButton pb = Instantiate(paletteButtonPrefab, transform).GetComponent<PaletteButton>();
            pb.which = i;
            if (!Services.GameController.grid.landscape) {
                // Portrait rows hold 4 buttons and landscape rows 9, starting 3.5 rows below the
                // negated menuVector and then raised 0.75 row; portrait button 5 lands at column
                // 1, row 1, with y = −3.75 row spacings.
                pb.transform.position = -Services.GameController.grid.menuVector + new Vector2((i % 4) * Services.GameController.grid.horizontalDistance, (-(i / 4) - 3.5f) * Services.GameController.grid.verticalDistance);
                pb.transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.75f;
            } else {
                pb.transform.position = -Services.GameController.grid.menuVector + new Vector2((i % 9) * Services.GameController.grid.horizontalDistance, (-(i / 9) - 3.5f) * Services.GameController.grid.verticalDistance);
                pb.transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.75f;
            }
            // Last, shifts by the grid's position so the layout follows the grid.
            pb.transform.position += Services.GameController.grid.transform.position;
        }
    }
    public bool doFollowers;
    public bool doWaves;
    public float hexWidth;
    public float shapeWidth;
    public float connectorWidth;
    public float debugValue;
    /// <summary>
    /// Moves 10% of the remaining way per call; called each frame from black toward white, a
    /// channel goes 0, 0.1, 0.19, 0.271.
    /// </summary>
    public Color LerpColor(Color color, Color target) {
        return Color.Lerp(color, target, 0.1f);
    }
}
