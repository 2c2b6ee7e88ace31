/*
 * Animates a set of child line segments into a new-game button and restarts the game when it is
 * clicked. Start records each child line's first two points as targets, zeroes its width and
 * paints it the background color. Update then eases width, color and points toward those targets.
 * The target color hides the button before level 7, and during clearing shows it as selected, or
 * hides it after a win.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewGameButton : MonoBehaviour {
    private List<LineRenderer> lines;
    private List<List<Vector3>> corners;
    private bool hit;
    // Start is called before the first frame update
    void Start() {
        lines = new List<LineRenderer>();
        corners = new List<List<Vector3>>();
        for (int i = 0; i < transform.childCount; i++) {
            lines.Add(transform.GetChild(i).GetComponent<LineRenderer>());
            corners.Add(new List<Vector3>());
            // Only the first two points of each child line are stored and animated, so each child
            // is treated as a single segment.
            corners[i].Add(lines[i].GetPosition(0));
            corners[i].Add(lines[i].GetPosition(1));

            lines[i].startWidth = 0;
            lines[i].endWidth = lines[i].startWidth;

            lines[i].startColor = Services.Visuals.backgroundColor;
            lines[i].endColor = lines[i].startColor;
        }


        if (!Services.GameController.grid.landscape) {
            transform.position = new Vector3(0 * Services.GameController.grid.horizontalDistance, 4 * Services.GameController.grid.verticalDistance);
            transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.75f;
            transform.position += Services.GameController.grid.transform.position;
        }
        else {
            transform.position = -Services.GameController.grid.menuVector + new Vector3((Services.GameController.grid.width - 2) * Services.GameController.grid.horizontalDistance, Services.GameController.grid.verticalDistance * 0.75f);
            transform.position += Services.GameController.grid.transform.position;
        }
    }

    // Update is called once per frame
    void Update() {

        Color targetColor = Services.Visuals.shapeColor;
        if (Services.GameController.level < 7) {
            // Painting with the background color makes the button invisible without disabling it.
            targetColor = Services.Visuals.backgroundColor;
        }
        else if (Services.GameController.clearing) {
            if (Services.GameController.won) {
                targetColor = Services.Visuals.backgroundColor;
            }
            else {
                targetColor = Services.Visuals.selectedColor;
            }
        }

        for (int i = 0; i < lines.Count; i++) {

            // Width moves 10% of the way to 0.2 each frame; from 0 it reaches 0.02 after one frame
            // and about 0.13 after ten.
            lines[i].startWidth += (0.2f - lines[i].startWidth) * 0.1f;
            lines[i].endWidth = lines[i].startWidth;
            lines[i].startColor = Services.Visuals.LerpColor(lines[i].startColor, targetColor);
            lines[i].endColor = lines[i].startColor;

            for (int j = 0; j < corners[i].Count; j++) {
                lines[i].SetPosition(j, lines[i].GetPosition(j) + (corners[i][j] - lines[i].GetPosition(j)) * 0.1f);
            }
            // Clicks are ignored while clearing; a hit resets potentialScore and closes the menu
            // before calling Restart.
            if (!Services.GameController.clearing && Input.GetMouseButtonDown(0)) {
                Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (InBounds(clickPosition)) {
                    Services.Haptics.Play(HapticType.Button);
                    Services.GameController.potentialScore = 0;
                    Services.GameController.menuOn = false;
                    Services.GameController.Restart();
                }
            }
        }
    }

    public bool InBounds(Vector2 checkPos) {
        // The radius is a fixed 1.4 world units and is not scaled by the grid size.
        if (Vector2.Distance(checkPos, transform.position) <= 1.4f) {
            return true;
        }
        return false;
    }
}
