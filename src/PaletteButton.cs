/*
 * Shows one palette as a square swatch that selects that palette when clicked. Start scales size
 * from the grid, marks the swatch active if which matches the current palette index, and calls
 * SetUpShape. Update rebuilds the shape whenever the unlock state or the selection changes and
 * eases the square toward its corners. It colors the square with the palette's tile color and an
 * outline segment with its shape color. A click inside its radius stores the palette index and
 * saves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PaletteButton : MonoBehaviour {
    private int sides = 4;
    public Vector2Int gridPos;
    public int which;
    public float size;
    private LineRenderer line;
    private LineRenderer outLine;
    private Vector2[] corners;
    private bool active = true;
    /// <summary>
    /// The value is read on each access from the shared palettesUnlocked array, so a change there
    /// is picked up on the next Update through oldUnlocked.
    /// </summary>
    private bool unlocked { get { return Services.Visuals.palettesUnlocked[which]; } }

    bool oldUnlocked;
    // Start is called before the first frame update
    void Start() {
        size = Services.GameController.grid.size / 2.0f * size;
        line = GetComponent<LineRenderer>();
        outLine = transform.GetChild(0).GetComponent<LineRenderer>();
        outLine.startWidth = 3.5f;
        outLine.endWidth = outLine.startWidth;

        active = (which == Services.Visuals.which);

        SetUpShape();

        for (int i = 0; i < corners.Length; i++) {
            // Points are set straight onto the corners here, so the swatch appears without the
            // grow animation.
            line.SetPosition(i, corners[i]);
        }
    }

    public void SetUpShape() {
        SetUpCorners();
        line.positionCount = sides;
        outLine.positionCount = 2;
        outLine.SetPosition(0, new Vector3(0, 0, 0));
        outLine.SetPosition(1, new Vector3(0, 0, 1));

        // The selected swatch gets a wider line and a locked one gets zero width; with size 1 the
        // width is 0.4375 when selected and 0.2625 otherwise.
        line.startWidth = size * 0.35f * (active ? 1.25f : 0.75f) * (unlocked ? 1f : 0);
        line.endWidth = line.startWidth;

        if (sides == 1) {
            line.positionCount = 2;
            corners = new Vector2[2];
            corners[0] = Vector2.zero;
            corners[1] = Vector2.zero;
        }
    }

    void SetUpCorners() {

        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;
        corners = new Vector2[sides];
        for (int i = 0; i < sides; i++) {
            // The selected swatch turns 45 degrees further; together with the half-step turn every
            // square gets, its corners land on the axes as a diamond, while unselected swatches
            // keep flat edges.
            float degrees = -(360.0f / sides) * i - (active ? 45 : 0);
            if (sides == 4) {
                degrees -= (360.0f / sides) / 2.0f;
            }
            float angle = Mathf.Deg2Rad * degrees;
            // Locked palettes put every corner at the origin, so nothing is drawn.
            corners[i] = new Vector2(size * Mathf.Cos(angle) * (active ? 0.75f : 0.75f) * (unlocked ? 1f : 0), size * Mathf.Sin(angle) * (active ? 0.75f : 0.75f) * (unlocked ? 1f : 0));
        }
    }

    // Update is called once per frame
    void Update() {

        if (Services.GameController.paused)
        {
            return;
        }

        // oldUnlocked starts false, so an unlocked palette also rebuilds its shape on its first
        // Update.
        if (oldUnlocked != unlocked) {
            oldUnlocked = unlocked;
            SetUpShape();
        }

        for (int i = 0; i < corners.Length; i++) {
            line.SetPosition(i, line.GetPosition(i) + (new Vector3(corners[i].x, corners[i].y, 0) - line.GetPosition(i)) * 0.1f);
        }


        //Outline
        outLine.enabled = unlocked;
        outLine.SetPosition(0, new Vector3(0, 0, 0));
        outLine.SetPosition(1, new Vector3(0, 0, 1));

        line.startColor = Services.Visuals.palettes[which].tileColor;
        line.endColor = line.startColor;
        outLine.startColor = Services.Visuals.palettes[which].shapeColor;
        outLine.endColor = outLine.startColor;


        // Locked palettes ignore clicks; a hit makes this palette the current one in
        // Services.Visuals and saves straight away.
        if (Input.GetMouseButtonDown(0) && unlocked) {
            Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (InBounds(clickPosition)) {
                Services.Haptics.Play(HapticType.Button);
                Services.Visuals.which = which;
                SaveSystem.SaveGame();
            }
        }
        if (active) {
            if (Services.Visuals.which != which) {
                active = false;
                SetUpShape();
            }
        }
        else {
            if (Services.Visuals.which == which) {
                active = true;
                SetUpShape();
            }
        }
    }

    public bool InBounds(Vector2 checkPos) {
        if (Vector2.Distance(checkPos, transform.position) <= size) {
            return true;
        }
        return false;
    }
}
