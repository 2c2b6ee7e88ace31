/*
 * Drives the assist-mode toggle: each frame it eases a question-mark sprite and a quota text
 * toward target scales and colors taken from shared game state, and a click on the object flips
 * the game controller's assistMode flag. In level select or ChroMoji mode both shrink toward zero
 * and clicks are ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssistMode : MonoBehaviour {
    public SpriteRenderer questionMark;
    public TextMesh quota;
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {

        if (Services.GameController.inLevelSelect || Services.GameController.gameMode == GameMode.ChroMoji) {
            // Each frame closes 10% of the remaining gap, so the scale only approaches zero; for
            // example, a scale of 0.33 becomes 0.297 after one frame.
            questionMark.gameObject.transform.localScale += (Vector3.zero - questionMark.gameObject.transform.localScale) * 0.1f;
            quota.gameObject.transform.localScale += (Vector3.zero - quota.gameObject.transform.localScale) * 0.1f;
            return;
        }
        questionMark.gameObject.transform.localScale += (Vector3.one * 0.33f - questionMark.gameObject.transform.localScale) * 0.1f;

        questionMark.color = Services.Visuals.LerpColor(questionMark.color, (Services.GameController.assistMode ? Services.Visuals.selectedColor : Services.Visuals.shapeColor));

        if (Services.GameController.assistMode) {
            quota.gameObject.transform.localScale += (Vector3.one - quota.gameObject.transform.localScale) * 0.1f;
            if (Services.GameController.won) {
                // After a win every shape counts as correct, so both numbers show the shape count;
                // the newlines and underscore stack the two numbers with a divider between them.
                quota.text = Services.GameController.shapes.Count + "\n_\n\n\n\n" + Services.GameController.shapes.Count;
            }
            else {
                int correct = 0;
                foreach (Shape shape in Services.GameController.shapes) {
                    // A shape counts toward the quota only once it is down to one side.
                    if (shape.sides == 1) {
                        correct++;
                    }
                }

                quota.text = correct + "\n_\n\n\n\n" + Services.GameController.shapes.Count;
            }
            quota.color = Services.Visuals.LerpColor(quota.color, Services.Visuals.connectorColor);
        }
        else {
            quota.gameObject.transform.localScale += (Vector3.zero - quota.gameObject.transform.localScale) * 0.1f;
        }
    }

    private void OnMouseDown() {
        if (Services.GameController.inLevelSelect || Services.GameController.gameMode == GameMode.ChroMoji) {
            return;
        }
        Services.Haptics.Play(HapticType.Button);
        Services.AudioManager.PlayTink();
        Services.GameController.assistMode = !Services.GameController.assistMode;
    }
    private void OnMouseOver() {

    }
    private void OnMouseExit() {

    }
}
