/*
 * Positions the menu button from the grid's size and orientation and hides it in ChroMoji mode.
 * Otherwise it tints the button by the shared menuOn flag and toggles that flag when a left click
 * lands within its circular hit area.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuButton : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    private bool hit;
    // Start is called before the first frame update
    void Start() {
        // Unparenting keeps the button where Start puts it, whatever its former parent does later.
        transform.parent = null;
        if (!Services.GameController.grid.landscape) {
            transform.position = new Vector3((Services.GameController.grid.width - 0.75f) * Services.GameController.grid.horizontalDistance, 1 * Services.GameController.grid.verticalDistance);
            transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.75f;
        }
        else {
            transform.position = new Vector3(Services.GameController.grid.width * Services.GameController.grid.horizontalDistance, 0.55f * Services.GameController.grid.verticalDistance);
            transform.position += Vector3.left * Services.GameController.grid.verticalDistance * 0.125f;
        }
        transform.position += Services.GameController.grid.transform.position;
    }

    // Update is called once per frame
    void Update() {
        if (Services.GameController.gameMode == GameMode.ChroMoji) {
            spriteRenderer.enabled = false;
            // The color is snapped rather than eased, so the button shows the shape color at once
            // when the mode ends.
            spriteRenderer.color = Services.Visuals.shapeColor;
            return;
        }
        spriteRenderer.enabled = true;
        spriteRenderer.color = Services.Visuals.LerpColor(spriteRenderer.color, (Services.GameController.menuOn ? Services.Visuals.selectedColor : Services.Visuals.shapeColor));

        if (Input.GetMouseButtonDown(0)) {
            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (InBounds(clickPosition)) {
                Services.GameController.menuOn = !Services.GameController.menuOn;
                Services.Haptics.Play(HapticType.Button);
                Services.AudioManager.PlayTink();
            }
        }
    }

    public bool InBounds(Vector2 checkPos) {
        // The hit radius scales with the grid: with a grid size of 2.47 it is 1.4 world units.
        if (Vector2.Distance(checkPos, transform.position) <= 1.4f * (Services.GameController.grid.size / 2.47f)) {
            return true;
        }
        return false;
    }
}
