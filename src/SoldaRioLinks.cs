/*
 * Link button that reacts to hover. Regular ones swap between sprites[0] and sprites[1]; others
 * recolour their text from the current palette. OpenLinkJSPlugin passes a URL to the browser
 * plugin.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SoldaRioLinks : MonoBehaviour {

    [DllImport("__Internal")]
    private static extern void openWindow(string url);

    void Start() {
        if (!regular) {
            text.color = Services.Visuals.connectorColor;
        }
    }

    /// <summary>
    /// Rewrites the text colour every frame, so the connector colour set in Start or on exit lasts
    /// only until the next Update; after that, unhovered text shows the shape colour.
    /// </summary>
    void Update() {
        if (!regular) {
            text.color = hovered ? Services.Visuals.selectedColor : Services.Visuals.shapeColor;
        }
    }

    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;
    public TextMesh text;
    public bool regular;
    public void OpenLinkJSPlugin(string link) {
        openWindow(link);
    }

    private bool hovered = false;

    private void OnMouseDown() {
    }

    private void OnMouseOver() {
        hovered = true;
        if (regular) {
            spriteRenderer.sprite = sprites[1];
        } else {
            text.color = Services.Visuals.selectedColor;
        }
    }

    private void OnMouseExit() {
        hovered = false;
        if (regular) {
            spriteRenderer.sprite = sprites[0];
        } else {
            text.color = Services.Visuals.connectorColor;
        }
    }
}
