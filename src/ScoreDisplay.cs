/*
 * Lays out a four-part progress bar above the grid but keeps it hidden. Start takes the root
 * LineRenderer and one from each of the first three children, in child order. It gives each
 * renderer two points at the same start position and a clear colour, so nothing draws. The first
 * Update then deactivates the whole object.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour {
    public bool on;
    public float totalLength;
    public int score;
    public bool levelUp;
    public int scoreToLevelUp = 1;
    public TextMesh scoreText;

    private LineRenderer backDrop;
    private LineRenderer filler;
    private LineRenderer empty;
    private LineRenderer potential;
    private float fillerWidth;
    private Vector3 targetEndPos;
    private Vector2 scoreTextPos;

    
    /// <summary>
    /// Needs Services.GameController.grid to be set, since every position comes from its spacing
    /// and width.
    /// </summary>
    private void Start() {
        fillerWidth = 0;
        backDrop = GetComponent<LineRenderer>();
        filler = transform.GetChild(0).GetComponent<LineRenderer>();
        empty = transform.GetChild(1).GetComponent<LineRenderer>();
        potential = transform.GetChild(2).GetComponent<LineRenderer>();

        backDrop.positionCount = 2;
        filler.positionCount = 2;
        empty.positionCount = 2;
        potential.positionCount = 2;

        transform.position = Services.GameController.grid.transform.position;

        // The start point sits 0.4 column spacings left of the grid origin and one row spacing up;
        // the score text goes 1.6 row spacings up at the same x.
        backDrop.SetPosition(0, new Vector3(-Services.GameController.grid.horizontalDistance * 0.4f, Services.GameController.grid.verticalDistance*1f));
        scoreTextPos = new Vector2(backDrop.GetPosition(0).x, Services.GameController.grid.verticalDistance * 1.6f);
        scoreText.transform.localPosition = scoreTextPos;
        backDrop.SetPosition(1, backDrop.GetPosition(0));

        // With column spacing 1 and width 5, the end x is 1 × (5 − 0.6) = 4.4, at the bar's
        // height.
        targetEndPos = new Vector3(Services.GameController.grid.horizontalDistance * (Services.GameController.grid.width - 0.6f), 0);
        targetEndPos.y = backDrop.GetPosition(0).y;

        filler.SetPosition(0, backDrop.GetPosition(0));
        filler.SetPosition(1, backDrop.GetPosition(0));
        backDrop.startColor = Color.clear;
        backDrop.endColor = backDrop.startColor;
        filler.startColor = Color.clear;
        filler.endColor = filler.startColor;

        empty.SetPosition(0, backDrop.GetPosition(0));
        empty.SetPosition(1, backDrop.GetPosition(0));
        empty.startColor = Color.clear;
        empty.endColor = empty.startColor;

        potential.SetPosition(0, backDrop.GetPosition(0));
        potential.SetPosition(1, backDrop.GetPosition(0));
        potential.startColor = Color.clear;
        potential.endColor = potential.startColor;

    }

    private void Update() {
        
        gameObject.SetActive(false);
    }
}
