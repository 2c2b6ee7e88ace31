/*
 * Places a haptics toggle relative to the grid's menu vector and keeps its sprite eased toward the
 * shape color; a click flips Services.Haptics.on and plays a tink.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HapticsButton : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;

    // Start is called before the first frame update
    void Start() {
        transform.position = -Services.GameController.grid.menuVector + new Vector3(Services.GameController.grid.horizontalDistance, Services.GameController.grid.verticalDistance * 1.75f);
        transform.position += Services.GameController.grid.transform.position;
    }

    // Update is called once per frame
    void Update() {
        spriteRenderer.color = Services.Visuals.LerpColor(spriteRenderer.color, Services.Visuals.shapeColor);
    }
    private void OnMouseDown() {
        // The sprite is picked from the value before it flips, so sprites[1] goes with haptics
        // switching on and sprites[0] with switching off.
        if (!Services.Haptics.on) {
            spriteRenderer.sprite = sprites[1];
        }
        else {
            spriteRenderer.sprite = sprites[0];
        }
        Services.Haptics.on = !Services.Haptics.on;
        Services.AudioManager.PlayTink();
    }
}
