/*
 * Shows a triangle button under the grid that lets a player jump straight to level 7 before making
 * any move. Start sizes and places it from the grid's dimensions, and SetUpShape and SetUpCorners
 * build the corner targets. Update then eases the line toward those corners, tints it, handles
 * clicks and removes the object once level 7 is reached or any move has been made.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugSkipButton : MonoBehaviour {
    private int sides = 3;
    public float size;
    private LineRenderer line;
    private Vector2[] corners;
    private bool hit;
    private float lineWidth;
    // Start is called before the first frame update
    void Start() {
        line = GetComponent<LineRenderer>();
        // size starts as a multiplier set in the inspector and is replaced here by the world
        // radius; for example, a grid size of 2 and a multiplier of 0.5 give a radius of 0.5.
        size = Services.GameController.grid.size / 2.0f * size;
        line.startWidth = size * 0.4f;
        lineWidth = line.startWidth;
        SetUpShape();
        line.endWidth = line.startWidth;

        transform.position = new Vector3((Services.GameController.grid.width * 0.5f - 0.5f) * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * Services.GameController.grid.verticalDistance);
        transform.position += Services.GameController.grid.transform.position;

        transform.position -= Vector3.up * Services.GameController.grid.verticalDistance * 0.25f;
    }

    public void SetUpShape() {
        SetUpCorners();
        line.positionCount = sides;
        line.startWidth = size * 0.4f;
        line.endWidth = line.startWidth;

        // With one side a LineRenderer would have only a single point, so two coincident points at
        // the origin are used instead.
        if (sides == 1) {
            line.positionCount = 2;
            corners = new Vector2[2];
            corners[0] = Vector2.zero;
            corners[1] = Vector2.zero;
        }

        for (int i = 0; i < corners.Length; i++) {
            // Points start at the center and Update grows them toward the corners, which produces
            // the opening animation.
            line.SetPosition(i, Vector2.zero);
        }
    }

    void SetUpCorners() {
        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;
        corners = new Vector2[sides];
        for (int i = 0; i < sides; i++) {
            // Corners step clockwise from the positive x axis; with three sides they sit at 0,
            // -120 and -240 degrees, and squares are turned a half step so that an edge lies flat.
            float degrees = -(360.0f / sides) * i;
            if (sides == 4) {
                degrees -= (360.0f / sides) / 2.0f;
            }
            float angle = Mathf.Deg2Rad * degrees;
            corners[i] = new Vector2(size * Mathf.Cos(angle), size * Mathf.Sin(angle));
        }
    }

    // Update is called once per frame
    void Update() {
        if (Services.GameController.level >= 7) {
            Destroy(gameObject);
            return;
        }
        if (Services.GameController.pastMoves.Count > 0) {
            Destroy(gameObject);
            return;
        }

        bool reload = Services.GameController.nextLevel;
        // Once the level is won and every hex is used, the button takes the selected tint, just as
        // it does when nextLevel is set.
        if (Services.GameController.won && Services.GameController.usedHexes.Count >= Services.GameController.hexes.Count) {
            reload = true;
        }

        line.startColor = Services.Visuals.LerpColor(line.startColor, (reload ? Services.Visuals.selectedColor : Services.Visuals.shapeColor));
        line.endColor = line.startColor;

        if (Input.GetMouseButtonDown(0)) {
            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (InBounds(clickPosition)) {

                if (Services.GameController.level < 7) {
                    // Skipping sets the level, clears the first-level flag, restarts and saves,
                    // all before the button destroys itself.
                    Services.GameController.level = 7;
                    Services.GameController.veryFirstLevel = false;
                    Services.GameController.Restart();
                    SaveSystem.SaveGame();
                    Destroy(gameObject);
                }

                Services.Haptics.Play(HapticType.Button);

            }
        }

        line.startWidth += (lineWidth - line.startWidth) * 0.1f;

        for (int i = 0; i < corners.Length; i++) {
            line.SetPosition(i, line.GetPosition(i) + (new Vector3(corners[i].x, corners[i].y, 0) - line.GetPosition(i)) * 0.1f);
        }
        line.endWidth = line.startWidth;
    }
    void Restart() {
        Services.GameController.LevelFinished();
    }
    public bool InBounds(Vector2 checkPos) {
        // The click area is the circle through the triangle's corners, since every corner sits at
        // distance size from the center.
        if (Vector2.Distance(checkPos, transform.position) <= size) {
            return true;
        }
        return false;
    }
}
