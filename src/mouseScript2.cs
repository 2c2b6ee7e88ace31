/*
 * Clickable sprite that opens a fixed web page on mouse-down, calling both Application.OpenURL and
 * the browser plugin's openWindow. While hovered it takes the palette's selected colour, and after
 * the pointer leaves it takes the connector colour; until the first exit it keeps its editor
 * colour.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class mouseScript2 : MonoBehaviour {

    [DllImport("__Internal")]
    private static extern void openWindow(string url);

    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;
    public bool regular;
    private bool hovered = false;
    void Start() {
    }

    void Update() {
    }

    public void OpenLinkJSPlugin(string link) {
        openWindow(link);
    }

    private void OnMouseDown() {
        
        Application.OpenURL("https://store.steampowered.com/app/YOUR_APP_ID/Yarne/");
        OpenLinkJSPlugin("https://store.steampowered.com/app/YOUR_APP_ID/Yarne/");
    }

    private void OnMouseOver() {
        hovered = true;
        spriteRenderer.color = Services.Visuals.selectedColor;
    }

    private void OnMouseExit() {
        hovered = false;
        spriteRenderer.color = Services.Visuals.connectorColor;
    }
}
