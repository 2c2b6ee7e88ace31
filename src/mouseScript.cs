/*
 * Mouse-hint sprite with a pulsing button overlay, switched by TutorialDisplay through on and
 * rightClick. Its colours come from the palette's connector colour and ease 10% per frame.
 */
using UnityEngine;

public class mouseScript : MonoBehaviour {

    public bool on;
    public bool rightClick;
    public GameObject subMouse;
    public SpriteRenderer mouseRend;
    public SpriteRenderer subMouseRend;
    private float time;
    private void Start() {
        mouseRend = GetComponent<SpriteRenderer>();
        subMouseRend = subMouse.GetComponent<SpriteRenderer>();

    }

    void Update() {
        // This is the connector colour with zero alpha, so hiding fades the sprites out rather
        // than toward black.
        Color clear = new Color(Services.Visuals.connectorColor.r, Services.Visuals.connectorColor.g, Services.Visuals.connectorColor.b, 0);
        if (!on) {
            mouseRend.color = Services.Visuals.LerpColor(mouseRend.color, clear);
            subMouseRend.color = Services.Visuals.LerpColor(subMouseRend.color, clear);
            return;
        }
        // The two sprites flip in opposite ways, mirroring the hint for the right button.
        subMouseRend.flipX = rightClick;
        mouseRend.flipX = !rightClick;

        mouseRend.color = Services.Visuals.LerpColor(mouseRend.color, Services.Visuals.connectorColor);

        bool clicking = false;
        if (rightClick) {
            clicking = Input.GetMouseButton(1);
        } else {
            clicking = Input.GetMouseButton(0);
        }

        // While the taught button (0 left, 1 right) is held, the overlay fades out.
        if (clicking) {
            subMouseRend.color = Services.Visuals.LerpColor(subMouseRend.color, clear);
            return;
        }

        // t runs from 0 to 1 with a period of π/2 ≈ 1.57 s, pulsing the overlay between clear and
        // full connector colour.
        float t = (Mathf.Cos(Time.time * 4) + 1) / 2;
        Color c = Color.Lerp(clear, Services.Visuals.connectorColor, t);
        subMouseRend.color = Services.Visuals.LerpColor(subMouseRend.color, c); 
    }
}
