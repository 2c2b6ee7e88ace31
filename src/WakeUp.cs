/*
 * Title-screen object that restores the saved palette colours and waits for any key or mouse
 * button. It then slides to homePosition in mode select and to awayPosition in other modes. Its
 * own palettes list is indexed by the saved index and later by Services.Visuals.which, so it must
 * cover both.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class WakeUp : MonoBehaviour {
    public Vector2 homePosition;
    public Vector2 awayPosition;
    public bool go;
    public GameObject obj;
    public SpriteRenderer mine;
    public List<Palette> palettes;
    public bool active = true;
    public Vector3 target = new Vector3(35, 0, 0);
    public int which;
    public SpriteRenderer levelsButton;
    public Hex levelsHex;
    void Start() {
        which = 0;

        // With no save file, or with JSON that parses to null, palette 0 is used.
        string path = Application.persistentDataPath + "/" + "save.json";
        if (File.Exists(path)) {
            StreamReader reader = new StreamReader(path);
            string json = reader.ReadToEnd().Trim();
            reader.Close();

            var load = JsonUtility.FromJson<Save>(json);
            if (load != null) {
                which = load.whichPalette;
            }
        }
        Camera.main.backgroundColor = palettes[which].backgroundColor;
        mine.color = palettes[which].shapeColor;
    }

    private void Update() {
        if(Input.anyKey) {
            // obj is activated only on the first press; go then stays set.
            if (!go) {
                obj.SetActive(true);
            }
            go = true;
        }

        if (!go) {
            return;
        }

        if (Services.GameController.paused) {
            return;
        }

        if (which != Services.Visuals.which) {
            which = Services.Visuals.which;
            mine.color = palettes[which].shapeColor;
        }

        active = Services.GameController.gameMode == GameMode.GameModeSelect;
        if (active) {
            // Covers 10% of the gap per 1/60 s, scaled by frame time; at 30 fps (deltaTime ≈
            // 0.033) each step covers about 21%.
            transform.position += ((Vector3)homePosition - transform.position) * 0.1f * (Time.deltaTime/0.016f);
        } else {
            transform.position += ((Vector3)awayPosition - transform.position) * 0.1f * (Time.deltaTime / 0.016f);
        }

        levelsButton.color = mine.color;
        if (Services.GameController.gameMode == GameMode.GameModeSelect) {
            // Each frame, the levels button stays hidden and the one-sided shape is searched for
            // until found; then the button is drawn over that shape's hex. Leaving mode select
            // clears levelsHex, so the search repeats on return.
            if (levelsHex == null) {
                levelsButton.enabled = false;
                foreach (Shape s in Services.GameController.shapes) {
                    if (s.sides == 1) {
                        levelsHex = s.hex;
                        break;
                    }
                }
            } else {
                levelsButton.enabled = true;
                levelsButton.transform.position = levelsHex.transform.position;
            }
        } else {
            levelsButton.enabled = false;
            levelsHex = null;
        }
    }
}
