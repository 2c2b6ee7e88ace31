/*
 * Draws a pulsing ring that guides the player, and shows a mouse hint through mouseScript. Each
 * frame, Update picks one lesson in priority order: right-click on rightClickLevel, then the menu
 * button for palettes, then the first-level walkthrough up to the next-level button. In every
 * lesson the ring eases 10% of the way toward its target per frame, and its vertices ease toward a
 * circle that shrinks while something is selected.
 */
using UnityEngine;

public class TutorialDisplay : MonoBehaviour {
    public float size;
    private LineRenderer line;
    private Vector2[] corners;
    private Hex firstHex;
    private Hex secondHex;
    private Hex thirdHex;
    public PreviousLevelButton nextLevelButton;
    public bool taughtIntroStuff;
    /// <summary>
    /// Set when the level is won or the walkthrough is over; it hides the mouse hint through the
    /// next frame's check.
    /// </summary>
    private bool nextLevelButtonGo = false;
    private bool shrink = false;
    private bool movedOnce = false;

    public bool tryTeachPalettes = false;
    public bool taughtPalettes;
    public bool taughtRightClick;
    public Shape rightClickShape;
    public int rightClickLevel;
    private MenuButton menuButton;
    public mouseScript mouse;
    /// <summary>
    /// True only while playing rightClickLevel itself in Levels mode, outside level select.
    /// </summary>
    public bool tryTeachRightClick {
        get {
            return Services.GameController.gameMode == GameMode.Levels && !Services.GameController.inLevelSelect && Services.GameController.level == rightClickLevel;
        }
    }

    private void Start() {
        tryTeachPalettes = false;
        // Scales the inspector size by half the grid size; for example, 1 with grid size 0.8 gives
        // 0.4.
        size *= Services.GameController.grid.size / 2f;
        line = GetComponent<LineRenderer>();
        SetUpShape();
        // All vertices start at the centre, so the ring grows outward as Update eases them toward
        // their corners.
        for (int i = 0; i < corners.Length; i++) {
            line.SetPosition(i, Vector2.zero);
        }
        nextLevelButton = FindObjectOfType<PreviousLevelButton>();
        menuButton = FindObjectOfType<MenuButton>();

        // && binds tighter than ||. The lesson counts as taught when there are at least
        // rightClickLevel saves, or when that level's save exists and is won; with rightClickLevel
        // 5, five saves are enough.
        if (Services.GameController.levelSaves.Count >= rightClickLevel || Services.GameController.levelSaves.ContainsKey(rightClickLevel) && Services.GameController.levelSaves[rightClickLevel].won) {
            taughtRightClick = true;
        }
    }


    int sides = 16;
    public void SetUpShape() {
        SetUpCorners();
        line.positionCount = sides;
        line.startWidth = size;
        line.endWidth = line.startWidth;
        if (sides == 1) {
            line.positionCount = 2;
            corners = new Vector2[2];
            corners[0] = new Vector2(0, 0);
            corners[1] = new Vector2(0, 0);
        }
    }

    private void SetUpCorners() {
        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;
        corners = new Vector2[sides];
        for (int i = 0; i < sides; i++) {
            // Vertices go clockwise from angle 0 in steps of 360/sides; with 16 sides, vertex 1
            // sits at −22.5°, giving (0.924, −0.383).
            float angle = -(360f / sides) * i;
            // A square is turned by half a step, −45°, so its edges line up with the axes.
            if (sides == 4) {
                angle -= 360f / sides / 2f;
            }
            float a = ((Mathf.PI / 180) * angle);
            corners[i] = new Vector2(
                Mathf.Cos(a),
                Mathf.Sin(a));
        }
    }
    private void Update() {
        Vector3 target = transform.position;

        float ringSize;
        // The right-click lesson takes priority and returns, so the later lessons and the depth
        // reset at the end are skipped.
        if (tryTeachRightClick && !taughtRightClick) {
            // While no one-sided shape is known, the ring stays hidden and the shapes are
            // searched; the ring shows from the next frame once one is found.
            if (rightClickShape == null) {
                line.enabled = false;
                foreach (Shape s in Services.GameController.shapes) {
                    if (s.sides == 1) {
                        rightClickShape = s;
                        break;
                    }
                }
            }else {
                mouse.on = true;
                mouse.rightClick = true;
                line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
                line.endColor = line.startColor;
                line.enabled = true;

                target = rightClickShape.transform.position;
                transform.position += (target - transform.position) * 0.1f;

                // Taught once the shape is back to its original side count.
                if (rightClickShape.sides == rightClickShape.originalSides) {
                    taughtRightClick = true;
                }

                // The radius is 0.08 while anything is selected, otherwise size; the cosine adds a
                // ±10% pulse with a period of π seconds, so size 0.5 swings between 0.45 and 0.55.
                ringSize = Services.GameController.selectedAnything ? 0.08f : size;

                if (shrink) {
                    ringSize = 0;
                }

                if (!shrink) {
                    ringSize += Mathf.Cos(Time.time * 2) * ringSize * 0.1f;
                }

                for (int i = 0; i < corners.Length; i++) {
                    // Each vertex moves 10% of the remaining way per frame, so the ring resizes
                    // smoothly instead of jumping.
                    line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] * ringSize - line.GetPosition(i)) * 0.1f);
                }
            }
            return;
        }

        // The palette lesson points at the menu button and ends once the menu has been opened.
        if (tryTeachPalettes && !taughtPalettes) {
            line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
            line.endColor = line.startColor;
            line.enabled = true;

            target = menuButton.transform.position;
            transform.position += (target - transform.position) * 0.1f;

            if (Services.GameController.menuOn) {
                taughtPalettes = true;
            }
            ringSize = Services.GameController.selectedAnything ? 0.08f : size;

            if (shrink) {
                ringSize = 0;
            }

            if (!shrink) {
                ringSize += Mathf.Cos(Time.time * 2) * ringSize * 0.1f;
            }

            for (int i = 0; i < corners.Length; i++) {
                line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] * ringSize - line.GetPosition(i)) * 0.1f);
            }
            return;
        }

        // The walkthrough below runs only in Levels mode, and only while fewer than two levels are
        // saved and the level number is below 2.
        if(Services.GameController.gameMode != GameMode.Levels) {
            mouse.on = false;
            line.enabled = false;
            return;
        }

        if (Services.GameController.levelSaves.Count >= 2 || Services.GameController.level >= 2) {
            mouse.on = false;
            line.enabled = false;
            return;
        }

        if (Services.GameController.inLevelSelect) {
            mouse.on = false;
            if (Services.GameController.levelSaves.Count <= 1) {
                shrink = false;
            } else {
                line.enabled = false;
                return;
            }
        } 
        
        line.enabled = true;

        // On rightClickLevel this point is reached only after the right-click lesson is taught, so
        // the right-button hint stays off there.
        if (tryTeachRightClick) {
            mouse.rightClick = true;
            if (taughtRightClick) {
                mouse.on = false;
            } else {
                mouse.on = true;
            }
        } else {
            mouse.rightClick = false;
            if (nextLevelButtonGo) {
                mouse.on = false;
            } else {
                mouse.on = true;
            }
        }

        ringSize = Services.GameController.selectedAnything && !tryTeachPalettes ? 0.08f : size;

        if (shrink) {
            ringSize = 0;
        }

        if (!shrink) {
            ringSize += Mathf.Cos(Time.time * 2) * ringSize * 0.1f;
        }

        line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
        line.endColor = line.startColor;

        if (Services.GameController.inLevelSelect) {
            foreach (Hex h in Services.GameController.hexes) {
                if (h.number == 2) {
                    target = h.transform.position;
                    break;
                }
            }
            for (int i = 0; i < corners.Length; i++) {
                line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] * ringSize - line.GetPosition(i)) * 0.1f);
            }
            transform.position += (target - transform.position) * 0.1f;
        } else {
            // Waits until the first shape's hex has grown. Then it takes secondHex as the first
            // other entry in hexes and snaps the ring onto the starting hex.
            if (firstHex == null) {
                if (!Services.GameController.shapes[0].hex.grown) {
                    return;
                }
                firstHex = Services.GameController.shapes[0].hex;
                for (int i = 0; i < Services.GameController.hexes.Count; i++) {
                    if (Services.GameController.hexes[i] != firstHex) {
                        secondHex = Services.GameController.hexes[i];
                        break;
                    }
                }
                transform.position = firstHex.transform.position;
            }

            // The ring leads a selected shape to secondHex before the first move and to thirdHex
            // after it, and returns to the first shape when nothing is selected.
            if (Services.GameController.selectedAnything) {
                if (!movedOnce) {
                    target = secondHex.transform.position;
                } else {
                    target = thirdHex.transform.position;
                }
            } else {
                target = Services.GameController.shapes[0].transform.position;
            }

            // A win overrides every other target with the next-level button.
            nextLevelButtonGo = Services.GameController.won;
            if (nextLevelButtonGo) {
                target = nextLevelButton.transform.position;
            }

            for (int i = 0; i < corners.Length; i++) {
                line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] * ringSize - line.GetPosition(i)) * 0.1f);
            }
            transform.position += (target - transform.position) * 0.1f;

            // After the first move, thirdHex is the last hex in the list if the selection already
            // sits on secondHex, otherwise it is secondHex again.
            if (Services.GameController.pastMoves.Count == 1 && !movedOnce && Services.GameController.selectedAnything) {
                movedOnce = true;
                if (Services.GameController.selectedShape.hex == secondHex) {
                    thirdHex = Services.GameController.hexes[Services.GameController.hexes.Count - 1];
                } else {
                    thirdHex = secondHex;
                }
            }

            // A second move, or any level after the very first, sets nextLevelButtonGo so the next
            // frame's check hides the mouse hint, and clears veryFirstLevel.
            if (Services.GameController.pastMoves.Count >= 2 || !Services.GameController.veryFirstLevel) {
                nextLevelButtonGo = true;
                Services.GameController.veryFirstLevel = false;
            }
        }
        // Easing also moves z toward each target's depth, so the ring is pinned back to z −5 every
        // frame.
        transform.position = new Vector3(transform.position.x, transform.position.y, -5);
    }
}
