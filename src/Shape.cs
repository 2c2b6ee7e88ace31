/*
 * Draws one polygon, line or point inside a hex with a LineRenderer, and moves it toward its inner
 * point or toward the mouse. SetUp registers the shape with the game controller and calls
 * SetUpShape, which builds the corner positions and collapses every line point to the centre. Each
 * frame, Update picks a mode: tutorial text, level-select drawing, or normal play. In normal play,
 * DrawShape eases the points out to the corners until the grown flag is set. Reset undoes this
 * shape's entries in the shared pastMoves list, newest first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Shape : MonoBehaviour
{
    public bool selected;
    public float size;
    public int sides;
    public int originalSides;
    public int innerPoint;
    [HideInInspector]
    public LineRenderer line;
    public Vector2[] corners;
    public Hex hex;
    public Connector connector;
    public bool hasConnector;
    private bool grown;
    public Hex originalHex;
    public int number;
    public int newInnerPoint;
    public bool moving = false;
    public TextMeshPro assistText;
    public string originalText;
    public bool won;

    public void SetUp()//Executed by the connector when it spawns
    {
        // The count is read before the Add, so number matches the index this shape gets in the
        // list at that moment.
        number = Services.GameController.shapes.Count;
        Services.GameController.shapes.Add(this);
        line = GetComponent<LineRenderer>();
        SetUpShape();
        moving = false;
        assistText = GetComponentInChildren<TextMeshPro>();
        // The prefab's text is kept before it is replaced with the side count, because assist mode
        // shows it again for one-sided shapes.
        originalText = assistText.text;
        assistText.text = sides.ToString();
        
    }

    public void Reset()
    {
        // Walks backwards so RemoveAt never shifts an entry that hasn't been visited yet. It stops
        // as soon as the side count is back to originalSides, so older moves stay in the list.
        for (int i = Services.GameController.pastMoves.Count-1;i>=0;i --)
        {
            if (Services.GameController.pastMoves[i].shape == this)
            {
                Services.GameController.pastMoves[i].Undo();
                Services.GameController.pastMoves.RemoveAt(i);
                if (sides == originalSides)
                {
                    break;
                }
            }
        }
    }

    public void SetUpShape()//Executed here
    {

        grown = false;//makes it so that the line morphs into the shape
        // Corners must be built first, because the one- and two-sided branches below replace or
        // rely on the array it creates.
        SetUpCorners();
        line.positionCount = sides;//Determines how many loops will be drawn
        line.startWidth = size * Services.Visuals.shapeWidth;
        line.endWidth = line.startWidth;
        line.loop = true;
        if (sides == 1)
        {
            line.loop = false;
            line.positionCount = 2;
            // A one-sided shape is drawn as two points at the centre; DrawShape later pushes the
            // second point forward in depth.
            corners = new Vector2[2];
            corners[0] = Vector2.zero;
            corners[1] = Vector2.zero;
        }
        else if (sides == 2)
        {
            line.loop = false;
            line.positionCount = 3;
        }
        // All points start at the origin, so DrawShape can ease them out to the corners while
        // grown is false.
        for (int i = 0; i < corners.Length; i++)
        {
            line.SetPosition(i, Vector3.zero);
        }
    }

    private void SetUpCorners()//Determines where the corners are when the shape morphs
    {
        corners = new Vector2[sides];
        // Corners run clockwise from this angle in steps of 360/sides. For innerPoint 6, the
        // switch below sets a fixed start angle for side counts 2, 3, 4, 5, 7 and 8.
        float angleStart = hex.angles[innerPoint];
        if (innerPoint == 6)
        {
            switch (sides)
            {
                case 2:
                    angleStart = -90;
                    break;
                case 3:
                    angleStart = -30;
                    break;
                case 4:
                    angleStart = 45f;
                    break;
                case 5:
                    angleStart = 16f;
                    break;
                case 7:
                    angleStart = -12f;
                    break;
                case 8:
                    angleStart = -21f;
                    break;
            }
        }
        if (sides == 2)
        {
            // For two sides, i=0 goes to slot 0 and i=1 to slot 2; slot 1 stays at the centre.
            // With start angle a, the ends sit at a+90 and a-90 degrees, so the line runs end,
            // centre, end.
            corners = new Vector2[sides+1];//For a line you need 3 corners since the loop function doesnt work for lines
            for (int i = 0; i < sides; i++)
            {
                float angle = -(360f / sides) * i;
                angle += angleStart;
                if (sides == 2)
                {
                    angle += 90f;
                }
                float fixAngle = Mathf.Deg2Rad * angle;
                if (i == 1)
                {
                    corners[2] = new Vector2(size * Mathf.Cos(fixAngle), size * Mathf.Sin(fixAngle));
                }
                else
                {
                    corners[i] = new Vector2(size * Mathf.Cos(fixAngle), size * Mathf.Sin(fixAngle));
                }
            }
        }
        else
        {
            for (int i = 0; i < sides; i++)
            {
                // Example: 4 sides from 45 degrees gives 45, -45, -135 and -225 degrees, a square
                // whose edges line up with the axes.
                float angle = -(360f / sides) * i;
                angle += angleStart;
                float fixAngle = Mathf.Deg2Rad * angle;
                corners[i] = new Vector2(size * Mathf.Cos(fixAngle), size * Mathf.Sin(fixAngle));
            }
        }
    }
    int lastInnerPoint = -1;
    protected virtual void Update()
    {
        if (Services.GameController.paused) { return; }

        if (hex.finished) { return; }
        if (Services.GameController.gameMode == GameMode.Tutorial)
        {
            line.enabled = false;
            assistText.color = Services.Visuals.shapeColor;
            switch (sides)
            {
                case 1:
                    assistText.text = "<sprite=1>";
                    break;
                case 2:
                    assistText.text = "<sprite=2>";
                    break;
                case 4:
                    assistText.text = "<sprite=1>";
                    break;
            }
            // Adding 0.1 of the gap each frame is an exponential ease toward full size.
            assistText.transform.localScale += (Vector3.one - assistText.transform.localScale) * 0.1f;
            assistText.transform.localPosition = Vector2.zero;
            return;
        }
        //Handles the level selection
        if (Services.GameController.inLevelSelect)
        {
            // On the last level-select screen no shape outline is drawn at all.
            if (Services.GameController.grid.currentLevelSelect == Services.GameController.grid.levelSelectScreens.Count - 1) { line.enabled = false; return; }
            line.enabled = false;
            // A level's outline shows if it opens a page, has a save, or has a neighbouring hex
            // (number not -1) whose save is won.
            bool drawAnyway = Services.GameController.grid.firstLevelPerPage.Contains(hex.number)
            || Services.GameController.levelSaves.ContainsKey(hex.number);
            
            if (!drawAnyway) { 
                for (int i = 0;i<hex.neighbors.Length;i ++)
                {
                    if (hex.neighbors[i] != null && hex.neighbors[i].number != -1 && Services.GameController.levelSaves.ContainsKey(hex.neighbors[i].number) && Services.GameController.levelSaves[hex.neighbors[i].number].won) { 
                        drawAnyway = true;
                        break;
                    }
                }
            }
            if (drawAnyway) { line.enabled = true; } else { return; }
            for (int i = 0; i < corners.Length; i++)
            {
                if (sides == 1 && i == 1)
                {
                    line.SetPosition(i, (Vector3)corners[i] + Vector3.forward * 0.5f);
                }
                else
                {
                    // Dividing deltaTime by 0.016 scales the 5% step to frame time, so a frame
                    // near 60 fps closes about 5% of the gap.
                    line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] - line.GetPosition(i)) * 0.05f * (Time.deltaTime / 0.016f));
                }
            }
            Color color = Services.Visuals.shapeColor;
            if (hex.number == Services.GameController.mostRecentLevel) { color = Services.Visuals.selectedColor; }
            // The won flag wins over the most-recent-level highlight because it is checked last.
            if (won) { color = Services.Visuals.palette.winColor; }
            float wid = size * Services.Visuals.shapeWidth * 2.5f;
            // A level with a won save is drawn 14.5 times shapeWidth times size (2.5 times 5.8) in
            // filledColor, replacing the colour chosen above.
            if (Services.GameController.levelSaves.ContainsKey(hex.number) && Services.GameController.levelSaves[hex.number].won) { wid *= 5.8f; color = Services.Visuals.filledColor; }
            line.sortingLayerName = "Hex";
            line.startWidth = wid;
            line.endWidth = line.startWidth;
            line.startColor = color;
            line.endColor = line.startColor;
            return;
           
        }
        line.sortingLayerName = "Shape";
        // The outline stays hidden until the hex has grown.
        line.enabled = hex.grown;
        if (hex.grown)
        {
            DrawShape();
        }
        if (Services.GameController.assistMode)
        {
            // Assist text eases toward a quarter scale; when assist is off it shrinks toward zero
            // instead.
            assistText.transform.localScale += (Vector3.one * 0.25f - assistText.transform.localScale) * 0.1f;
            if (sides == 1)
            {
                assistText.text = originalText;
                assistText.color = Services.Visuals.LerpColor(assistText.color, Services.Visuals.shapeColor);
            }
            else
            {
                assistText.text = sides.ToString();
                assistText.color = Services.Visuals.LerpColor(assistText.color, Services.Visuals.connectorColor);
            }
        }
        else
        {
            assistText.transform.localScale += (Vector3.zero - assistText.transform.localScale) * 0.1f;
        }
        // While clearing, the shape keeps its position and ignores the mouse.
        if (Services.GameController.clearing) { return; }
        if (selected && !moving)//if this is the selected shape
        {
            Vector3 clickPosition = transform.InverseTransformPoint(Services.GameController.camera.ScreenToWorldPoint(Input.mousePosition));
            clickPosition.z = 0.1f;
            // Clamp the drag target to within 7 units of the inner point.
            if (((Vector3)hex.innerPoints[innerPoint] - clickPosition).magnitude > 7)
            {//Make it so it can't move too far away
                // Example: a cursor 10 units from the inner point gives a target 7 units away in
                // the same direction.
                clickPosition = (Vector3)hex.innerPoints[innerPoint] + Vector3.Normalize(clickPosition - (Vector3)hex.innerPoints[innerPoint])*7;
            }
            // The position is in local space because the target was turned into local coordinates
            // with InverseTransformPoint.
            transform.localPosition = transform.localPosition + (clickPosition - transform.localPosition) * 0.05f * (Time.deltaTime / 0.016f);
        }
        else//if its not and should snap back into the hex
        {
            if (moving)
            {
                print("!MOVING!\n To: " + (Vector3)hex.innerPoints[innerPoint] + " From: " + transform.localPosition);
                transform.localPosition = transform.localPosition + ((Vector3)hex.innerPoints[innerPoint] - transform.localPosition) *0.05f * (Time.deltaTime / 0.016f);
                // moving is cleared within 0.1 units of the inner point. After that, the plain 10%
                // ease below takes over.
                if ((transform.localPosition - (Vector3)hex.innerPoints[innerPoint]).magnitude < 0.1f) { moving = false; }
            }
            else
            {
                transform.localPosition = transform.localPosition + ((Vector3)hex.innerPoints[innerPoint] - transform.localPosition) * 0.1f * (Time.deltaTime / 0.016f);
            }
        }
    }

    protected virtual void DrawShape()
    {
        line.startWidth = size * Services.Visuals.shapeWidth;
        if (sides == 2)
        {
            // Two-sided lines are drawn 1.25 times thicker and single points 2.5 times thicker
            // than polygons.
            line.startWidth *= 1.25f;
        }
        if (sides == 1)
        {
            line.startWidth *= 2.5f;
        }
        line.endWidth = line.startWidth;
        if (!grown)
        {
            for (int i = 0; i < corners.Length; i++)//Update the corners again so they shape looks pretty when its made
            {
                if (sides == 1 && i == 1)
                {
                    line.SetPosition(i, (Vector3)corners[i] + Vector3.forward * 0.5f);
                }
                else
                {
                    line.SetPosition(i, line.GetPosition(i) + ((Vector3)corners[i] - line.GetPosition(i)) * 0.05f * (Time.deltaTime / 0.016f));
                }
            }
            // Only the first point is tested. Once it is within 0.05 of its corner, every point
            // snaps into place and grown stops the easing until SetUpShape resets it.
            if (Vector2.Distance(line.GetPosition(0), corners[0]) < 0.05f)
            {//if the shape is basically on its corners
                for (int i = 0; i < corners.Length; i++)//Update the corners again so they shape looks pretty when its made
                {
                    if (sides == 1 && i == 1)
                    {
                        line.SetPosition(i, corners[i]);
                    }
                    else
                    {
                        line.SetPosition(i, corners[i]);
                    }
                }
                grown = true;
            }
        }
        // Colour priority runs won, then selected, then the base colour; LerpColor blends the
        // colour over several frames instead of jumping.
        Color color = sides == 1 ? Services.Visuals.connectorColor : Services.Visuals.shapeColor;
        if (selected) { color = Services.Visuals.selectedColor; }
        if (won) { color = Services.Visuals.palette.winColor; }
        line.startColor = Services.Visuals.LerpColor(line.startColor, color);
        line.endColor = line.startColor;
    }

    public void Select()
    {
        selected = true;
    }

    public void UnSelect()
    {
        selected = false;
    }

    public bool InBounds(Vector2 checkPos)//returns true if the input vector is in bounds and false if it isnt
    {
        // Example: size 1 gives a hit radius of 1.25 world units, or 2.5 in the tutorial. The
        // distance is measured from the world position.
        if (Vector2.Distance(checkPos, transform.position)<=size*1.25f*(Services.GameController.gameMode == GameMode.Tutorial ? 2f : 1f)){ 
            return true; 
        }
        return false;
    }
}
