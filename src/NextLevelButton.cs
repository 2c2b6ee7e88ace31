/*
 * Draws a triangle that moves the level-select view to the next page. Start sizes it from the grid
 * size and the smallSize and size multipliers, then places it by screen orientation. Update checks
 * the menu, pause and level-select state, finds the page's exit hex and checks whether the next
 * page is unlocked. It then either glides the button to its home spot at full width or parks it at
 * half scale on the exit hex with a small background sprite. A left click inside its radius calls
 * NextLevelSelectPage only when the next page is unlocked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NextLevelButton : MonoBehaviour {
    private int sides = 3;
    public float size;
    public float bigWidth;
    public float smallWidth;
    public float smallSize;
    public float width;
    public float currentWidth;

    public GameObject lilBackground;

    private LineRenderer line;
    private Vector2[] corners;
    private bool hit;
    private float lineWidth;
    private Vector3 targetPosition;

    public Hex exitHex;
    int lastLevelSelectNum;
    // Start is called before the first frame update
    void Start() {
        width = smallWidth;
        line = GetComponent<LineRenderer>();
        // size starts as an inspector multiplier and becomes the world radius; for example, a grid
        // size of 2, smallSize 0.5 and size 1 give a radius of 1.
        size = Services.GameController.grid.size * smallSize * size;
        line.startWidth = width;
        lineWidth = line.startWidth;
        SetUpShape();
        line.endWidth = line.startWidth;

        if (!Services.GameController.grid.landscape) {
            transform.position = new Vector3((Services.GameController.grid.width * 0.5f - 0.5f) * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * Services.GameController.grid.verticalDistance);
            transform.position += Services.GameController.grid.transform.position;
            transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0;
        }
        else {
            transform.position = new Vector3(Services.GameController.grid.width * Services.GameController.grid.horizontalDistance, -(Services.GameController.grid.height * 0.5f) * Services.GameController.grid.verticalDistance);
            transform.position += Services.GameController.grid.transform.position;
            transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.5f;
            transform.position += Vector3.left * Services.GameController.grid.horizontalDistance * 0.1f;
        }
        // The computed spot is kept as the home position the button glides back to when the next
        // page is open.
        targetPosition = transform.position;
    }

    public void SetUpShape() {
        SetUpCorners();
        line.positionCount = sides;
        line.startWidth = width;
        line.endWidth = line.startWidth;

        if (sides == 1) {
            line.positionCount = 2;
            corners = new Vector2[2];
            corners[0] = Vector2.zero;
            corners[1] = Vector2.zero;
        }

        for (int i = 0; i < corners.Length; i++) {
            line.SetPosition(i, Vector2.zero);
        }
    }

    void SetUpCorners() {
        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;
        corners = new Vector2[sides];
        for (int i = 0; i < sides; i++) {
            float degrees = -(360.0f / sides) * i;
            if (sides == 4) {
                degrees -= (360.0f / sides) / 2.0f;
            }
            float angle = Mathf.Deg2Rad * degrees;
            corners[i] = new Vector2(size * Mathf.Cos(angle), size * Mathf.Sin(angle));
        }
        // The background takes the line color and starts hidden; Update shows it only while the
        // button sits on a locked page's exit hex.
        lilBackground.GetComponent<SpriteRenderer>().color = line.startColor;
        lilBackground.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        // currentWidth records the width at the start of the frame, before any of the early
        // returns below.
        currentWidth = line.startWidth;

        if (Services.GameController.menuOn || Services.GameController.menuMoving)
        {
            return;
        }

        if (Services.GameController.paused) 
        {
            return;
        }

        if (Services.GameController.inLevelSelect &&
        Services.GameController.grid.currentLevelSelect < Services.GameController.grid.levelSelectScreens.Count - 1) {
            // The exit hex is looked up by matching the number stored in exitLevelperPage for the
            // current page, then cached together with that page index.
            if (exitHex is null) {
                int exitNum = Services.GameController.grid.exitLevelperPage[Services.GameController.grid.currentLevelSelect];
                foreach (Hex hex in Services.GameController.hexes) {
                    if (hex.number == exitNum) {
                        exitHex = hex;
                        lastLevelSelectNum = Services.GameController.grid.currentLevelSelect;
                        break;
                    }
                }
                // If no hex on this page matches, the frame ends before any drawing or click
                // handling.
                if (exitHex is null) {
                    return;
                }
            }
        }
        else {
            exitHex = null;
        }

        // A page change drops the cached hex and marks the page index as unknown, so the lookup
        // above runs again on the next frame.
        if (Services.GameController.grid.currentLevelSelect != lastLevelSelectNum)
        {
            lastLevelSelectNum = -1;
            exitHex = null;
        }

        if (Services.GameController.inLevelSelect && 
        Services.GameController.grid.currentLevelSelect < Services.GameController.grid.levelSelectScreens.Count - 1 && exitHex is null) {
            return;
        }


        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;


        bool nextPage = false;
        if (Services.GameController.inLevelSelect) {
            nextPage = false;
            // The next page's unlock flag is read only when such a page exists; outside level
            // select nextPage stays false.
            if (Services.GameController.grid.currentLevelSelect + 1 < Services.GameController.grid.levelSelectScreens.Count) {
                nextPage = Services.GameController.grid.pageUnlocked[Services.GameController.grid.currentLevelSelect + 1];
            }
        }

        if (Services.GameController.inLevelSelect &&
        Services.GameController.grid.currentLevelSelect < Services.GameController.grid.levelSelectScreens.Count - 1) {

            if (nextPage) {

                // Scaling the step by Time.deltaTime / 0.016 gives 10% per frame at about 60 fps
                // and roughly the same glide speed at other rates; at 30 fps each step is about
                // 20%.
                transform.position += (targetPosition - transform.position) * 0.1f * (Time.deltaTime / 0.016f);
                transform.localScale = Vector3.one;
                width = bigWidth;
                lilBackground.SetActive(false);
            }
            else
            {
                // On a locked page the button snaps onto the exit hex at half scale with the
                // narrow width, and the background is placed at the same spot with z set to -1.
                transform.position = exitHex.transform.position;
                transform.localScale = Vector3.one * 0.5f;
                width = smallWidth;
                lilBackground.SetActive(true);
                lilBackground.GetComponent<SpriteRenderer>().color = line.startColor;
                lilBackground.transform.position = new Vector3(transform.position.x, transform.position.y,-1);
            }
        }

        if (Services.GameController.inLevelSelect &&
        Services.GameController.grid.currentLevelSelect == Services.GameController.grid.levelSelectScreens.Count - 1) {
            nextPage = false;
        }

        if (nextPage && Input.GetMouseButtonDown(0)) {
            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (InBounds(clickPosition)) {
                Restart();
                Services.Haptics.Play(HapticType.Button);
            }
        }

        // The button is drawn only in level select, outside ChroMoji, and never on the last page;
        // otherwise its width drops to zero at once and its points collapse toward the center.
        bool shown = false;
        if (Services.GameController.inLevelSelect)
        {
            shown = true;
        }
        if (Services.GameController.gameMode == GameMode.ChroMoji)
        {
            shown = false;
        }

        if (Services.GameController.inLevelSelect &&
        Services.GameController.grid.currentLevelSelect == Services.GameController.grid.levelSelectScreens.Count - 1) {
            shown = false;
        }

        if (shown) {
            line.startWidth += ((lineWidth * (nextPage ? 1 : 0.5f)) - line.startWidth) * 0.1f;

            // Points ease 10% per frame toward the corners, so the triangle grows out of its
            // center after it reappears.
            for (int i = 0; i < corners.Length; i++) {
                line.SetPosition(i, line.GetPosition(i) + (new Vector3(corners[i].x, corners[i].y, 0) - line.GetPosition(i)) * 0.1f);
            }
            line.startWidth = width;
        } else {
            line.startWidth = 0;

            for (int i = 0; i < corners.Length; i++) {
                line.SetPosition(i, line.GetPosition(i) + (Vector3.zero - line.GetPosition(i)) * 0.1f);
            }
            lilBackground.SetActive(false);
        }
        
        line.endWidth = line.startWidth;
    }
    void Restart() {
        Services.GameController.NextLevelSelectPage();
    }
    public bool InBounds(Vector2 checkPos) {
        if (Vector2.Distance(checkPos, transform.position) <= size) {
            return true;
        }
        return false;
    }
}
