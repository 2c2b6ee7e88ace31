/*
 * A hexagonal board tile that draws and animates its outline, six side lines, wall lines and small
 * border-wall stubs with child LineRenderers. SetUp must run after neighbors, edgeTypes and
 * hasBorderWall are assigned. It copies walls from neighbors, adds the tile to the controller's
 * hexes list and creates the lines, all collapsed at the centre. Each frame Update eases the tile
 * toward its target, grows the lines out to the corners and highlights sides facing the selected
 * shape's tile; while destroying is set it also collapses the lines, pays the tile's score and
 * destroys it. MakeShape puts a shape in the centre slot, and GetScore and PredictScore turn the
 * filled array into points through the controller's scoreSheet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Hex : MonoBehaviour
{
    /// <summary>
    /// In Levels mode, once the tile is in place and this is true, Update hides all six side lines
    /// and skips the rest of the frame.
    /// </summary>
    public bool inactive;
    public bool selected;
    public Vector2Int pos;
    /// <summary>
    /// Local position the tile eases toward; while finished, the target is offset by
    /// finishDirection instead.
    /// </summary>
    public Vector2 position;
    public float size;
    public GameObject shapePrefab;
    LineRenderer line;
    /// <summary>
    /// Outer corners at full size in pointy orientation; corner i sits at -60*i-30 degrees, and
    /// side i runs from corner i-1 to corner i.
    /// </summary>
    Vector2[] corners = new Vector2[6];
    /// <summary>
    /// Seven entries: indices 0 to 5 are flat-orientation points at half size, and index 6 is the
    /// zero vector, the centre slot a spawned shape uses.
    /// </summary>
    public Vector2[] innerPoints;
    [HideInInspector]
    public int sides = 6;
    public Hex[] neighbors;
    /// <summary>
    /// Six side slots plus the centre slot at index 6. -2 means empty, and any value of -1 or more
    /// counts as filled for colouring and scoring. Exactly -1 also raises the score multiplier.
    /// </summary>
    public int[] filled;
    public Edge[] edgeTypes;
    /// <summary>
    /// Indices 0 to 5 are written by SetUpCorners and index 6 by MakeShape.
    /// </summary>
    public float[] angles = new float[7];
    public bool doDots = true;
    public GameObject debugLinePrefab;
    public float filledThickness;
    /// <summary>
    /// Once true, the grow-from-centre animation in Update is skipped.
    /// </summary>
    public bool grown;
    /// <summary>
    /// While true, Update shrinks the lines to the centre, then removes and destroys the tile.
    /// </summary>
    bool destroying;
    /// <summary>
    /// Side count cached by GetScore or PredictScore, later added to addScore when the tile is
    /// destroyed.
    /// </summary>
    int score;
    public GameObject textPrefab;
    TextMesh textDisplay;
    public Shape spawnShape;
    public LineRenderer[] edges;
    public LineRenderer[] wallMiddles;
    /// <summary>
    /// Only sides marked here get a border-wall line in SetUp, and only those are animated in
    /// Update.
    /// </summary>
    public bool[] hasBorderWall = new bool[6];
    public LineRenderer[] borderWalls = new LineRenderer[6];

    public int number;

    public bool finished;
    public Vector2 finishDirection;
    /// <summary>
    /// True once the tile is within 0.25 units of position.
    /// </summary>
    public bool inPlace;

    public Color otherColor = Color.black;

    public void SetUp()
    {
        // Reset before SetUpCorners, which writes angles[0..5] and needs sides to size its arrays.
        sides = 6;
        filledThickness = 0.69f;
        angles = new float[7];

        wallMiddles = new LineRenderer[6];
        for (int i = 0; i < 6; i++)
        {
            // The opposite side index, because the neighbour across side i faces back across side
            // (i + 3) % 6; for example, side 1 meets the neighbour's side 4. A wall on either tile
            // makes both sides walls, but this only ever adds walls.
            int side2 = (i + 3) % 6;
            if (neighbors[i] != null)
            {
                if (neighbors[i].edgeTypes[side2] == Edge.Wall)
                {
                    edgeTypes[i] = Edge.Wall;
                }
            }
        }

        Services.GameController.hexes.Add(this);
        // The suffix is this tile's index in hexes after the add, so the third tile registered
        // gets ":2".
        gameObject.name += ":" + (Services.GameController.hexes.Count - 1);

        // Seven -2 values mark every side and the centre as empty.
        filled = new int[] { -2, -2, -2, -2, -2, -2, -2 };
        line = GetComponent<LineRenderer>();
        // The outline points start at zero so that Update can grow them from the centre out to
        // these corners.
        corners = SetUpCorners(true, size);
        line.positionCount = 6;
        line.startWidth = size * Services.Visuals.hexWidth;
        line.endWidth = line.startWidth;
        for (int j = 0; j < 6; j++)
        {
            line.SetPosition(j, Vector3.zero);
        }
        // This second call also overwrites angles[0..5] with the flat angles 0, -60, ... -300.
        innerPoints = SetUpCorners(false, size * 0.5f);
        edges = new LineRenderer[6];
        for (int i = 0; i < corners.Length; i++)
        {
            // One child line per side, collapsed at the origin until Update moves its ends out to
            // the corners.
            edges[i] = Instantiate(debugLinePrefab, transform).GetComponent<LineRenderer>();
            edges[i].positionCount = 2;
            edges[i].startColor = line.startColor;
            edges[i].SetPosition(0, Vector2.zero);
            edges[i].SetPosition(1, Vector2.zero);
            edges[i].endColor = edges[i].startColor;

            // A wall's inner line exists only for walls known here; DrawWall creates it later for
            // walls added afterwards.
            if (edgeTypes[i] == Edge.Wall)
            {
                wallMiddles[i] = Instantiate(debugLinePrefab, transform).GetComponent<LineRenderer>();
                edges[i].positionCount = 2;
                wallMiddles[i].startColor = Services.Visuals.backgroundColor;
                wallMiddles[i].SetPosition(0, Vector2.zero);
                wallMiddles[i].SetPosition(1, Vector2.zero);
                wallMiddles[i].endColor = wallMiddles[i].startColor;
                wallMiddles[i].sortingLayerName = "Shape";
            }
        }
        for (int i = 0; i < 6; i++)
        {
            if (hasBorderWall[i])
            {
                // Border-wall lines start at the origin with zero-length ends, and Update eases
                // them outward.
                borderWalls[i] = Instantiate(debugLinePrefab, transform).GetComponent<LineRenderer>();
                borderWalls[i].positionCount = 2;
                borderWalls[i].startColor = line.startColor;
                borderWalls[i].endColor = borderWalls[i].startColor;
                borderWalls[i].SetPosition(0, Vector2.zero);
                borderWalls[i].SetPosition(1, Vector2.zero);
            }
        }
    }

    public void MakeShape(int sides, ShapeType shapeType)
    {
        // The shape component is chosen from shapeType: Wavy, Mirror or the plain Shape.
        GameObject shape = Instantiate(shapePrefab, transform);
        shape.transform.localPosition = Vector2.zero;
        Shape shapeClass;
        if (shapeType == ShapeType.Wavy)
        {
            shapeClass = shape.AddComponent<Wavy>();
        } else
        {
            shapeClass = shapeType == ShapeType.Mirror ? shape.AddComponent<Mirror>() : shape.AddComponent<Shape>();
        }
        shapeClass.size = 0.3f * size;
        shapeClass.sides = sides;
        shapeClass.originalSides = sides;
        shapeClass.hex = this;

        // Index 6 is the centre slot; setting filled[6] to -1 marks the centre as occupied.
        shapeClass.innerPoint = 6;
        filled[shapeClass.innerPoint] = -1;
        shapeClass.originalHex = this;
        spawnShape = shapeClass;
        // Sets the centre rotation for 3, 4 or 5 sides only; any other count keeps the earlier
        // angles[6] value, which SetUp left at 0.
        switch (sides)
        {
            case 3:
                angles[6] = -30;
                break;
            case 4:
                angles[6] = 45;
                break;
            case 5:
                angles[6] = 16;
                break;
        }
        // Called last, after size, sides and hex have been assigned.
        shapeClass.SetUp();
    }

    Vector2[] SetUpCorners(bool pointy, float size)
    {
        Vector2[] returnCorners = new Vector2[sides];
        for (int i = 0; i < sides; i++)
        {
            // Corner angles step clockwise by 360/sides degrees. With six sides and pointy, i=0
            // gives -30° and i=1 gives -90°; flat gives 0° and -60°.
            float angle = -(360f / sides) * i - (pointy ? 30 : 0);
            angles[i] = angle;
            float angle_rad = Mathf.PI / 180f * angle;
            returnCorners[i] = new Vector2(size * Mathf.Cos(angle_rad), size * Mathf.Sin(angle_rad));
        }

        // The flat set is padded to seven points, so index 6 stays at the centre.
        if (!pointy)
        {
            Vector2[] returnCorners2 = new Vector2[7];
            for (int i = 0; i < returnCorners.Length; i++)
            {
                returnCorners2[i] = returnCorners[i];
            }

            returnCorners = returnCorners2;
        }

        return returnCorners;
    }

    private void Update()
    {
        // While paused, nothing moves or changes.
        if (Services.GameController.paused) { return; }

        if (!finished && Services.GameController.gameMode == GameMode.Freeplay)
        {
            for (int i = 0; i < 6; i++)
            {
                edges[i].enabled = false;
            }
        }
        // On the last level-select screen, registered tiles hide their side lines and outline.
        if (Services.GameController.gameMode == GameMode.Levels && Services.GameController.inLevelSelect && Services.GameController.grid.currentLevelSelect == Services.GameController.grid.levelSelectScreens.Count - 1)
        {
            if (Services.GameController.hexes.Contains(this))
            {
                for (int i = 0; i < 6; i++)
                {
                    edges[i].enabled = false;
                }
                line.enabled = false;
            }
        }

        // The outline is always hidden, although its points are still updated below.
        line.enabled = false;
        if (finished)
        {
            // Moves 10% of the remaining distance per 16 ms of frame time, so a 32 ms frame moves
            // 20%. The same time scaling is used throughout.
            transform.localPosition += (((Vector3)position + (Vector3)finishDirection) - transform.localPosition) * 0.1f * (Time.deltaTime / 0.016f);

            // Within 0.5 units of the exit point, the spawned shape's connector is destroyed along
            // with the tile.
            if (Vector2.Distance(transform.localPosition, (Vector2)position + finishDirection) < 0.5f)
            {
                if (spawnShape != null)
                {
                    if (spawnShape.hasConnector)
                    {
                        Destroy(spawnShape.connector.gameObject);
                    }
                }
                Destroy(gameObject);
            }

            return;
        }

        // While more than 0.25 units from its target, the tile draws each side at its final shape
        // right away instead of easing it. It also marks itself grown, so the growth animation is
        // skipped once it arrives.
        if (Vector2.Distance(transform.localPosition, position) > 0.25f)
        {
            grown = true;
            inPlace = false;
            for (int j = 0; j < sides; j++)
            {
                edges[j].startColor = Services.Visuals.tileColor;
                edges[j].endColor = edges[j].startColor;

                line.SetPosition(j, corners[j]);
                switch(edgeTypes[j])
                {
                    case Edge.Wall:
                        float fullWallWidth = Services.GameController.wallSize;
                        float shorten = Services.GameController.shortenPercent;
                        float middleWide = Services.GameController.interiorSize;
                        float shortenMiddle = Services.GameController.shortPercentForWallMiddle;


                        // Base width is half of hexWidth scaled by half the grid size. The inner
                        // line uses base × interiorSize, and the outer wall uses base × wallSize.
                        float newWidth = Services.Visuals.hexWidth / 2f * (Services.GameController.grid.size / 2f);
                        wallMiddles[j].startWidth = newWidth * middleWide;
                        wallMiddles[j].endWidth = wallMiddles[j].startWidth;


                        newWidth *= fullWallWidth;
                        edges[j].startWidth = newWidth;
                        edges[j].endWidth = edges[j].startWidth;

                        // Side j spans corner j-1 to corner j; adding 6 keeps the index in range,
                        // so j=0 uses corner 5.
                        Vector2 cornerOne = corners[(j - 1 + 6) % 6];
                        Vector2 cornerTwo = corners[j];
                        Vector2 wallDir = cornerOne - cornerTwo;
                        // Both ends move inward by shorten × the side's length. For example, 0.1
                        // on a side of length 1 leaves a wall 0.8 long.
                        cornerTwo = cornerTwo + wallDir * shorten;
                        cornerOne = cornerOne - wallDir * shorten;

                        edges[j].SetPosition(0, cornerOne);
                        edges[j].SetPosition(1, cornerTwo);

                        cornerOne = corners[(j - 1 + 6) % 6];
                        cornerTwo = corners[j];
                        cornerTwo = cornerTwo + wallDir * shortenMiddle;
                        cornerOne = cornerOne - wallDir * shortenMiddle;
                        wallMiddles[j].SetPosition(0, cornerOne);
                        wallMiddles[j].SetPosition(1, cornerTwo);

                        wallMiddles[j].startColor = Services.Visuals.backgroundColor;
                        wallMiddles[j].endColor = wallMiddles[j].startColor;
                        break;
                    case Edge.Hole:
                        DrawHole(j, false, false);
                        break;
                    case Edge.Normal:
                    default:
                        // DrawEdge sets the width and sorting layer; its eased positions are then
                        // replaced by the exact corners.
                        DrawEdge(j, false, false);
                        edges[j].SetPosition(0, corners[(j - 1 + 6) % 6]);
                        edges[j].SetPosition(1, corners[j]);
                        if (filled[j] >= -1)
                        {
                            edges[j].startColor = Services.Visuals.filledColor;
                            edges[j].endColor = edges[j].startColor;
                            edges[j].transform.position = new Vector3(edges[j].transform.position.x, edges[j].transform.position.y, 1);
                        }
                        break;
                }
            }
            // Returns before any selection, growth or destroy handling while the tile is still
            // travelling.
            transform.localPosition += ((Vector3)position - transform.localPosition) * 0.1f * (Time.deltaTime / 0.016f);
            return;
        }
        else
        {
            inPlace = true;
        }

        if (Services.GameController.gameMode == GameMode.Freeplay) { return; }

        if (inactive)
        {
            for (int i = 0; i < 6; i++)
            {
                edges[i].enabled = false;
            }
            return;
        }

        if (!grown)
        {
            for (int i = 0; i < sides; i++)
            {
                // Outline points step 10% per frame, while the side lines step 5% per 16 ms of
                // frame time.
                line.SetPosition(i, line.GetPosition(i) + (corners[i] - (Vector2)line.GetPosition(i)) * 0.1f);
                edges[i].SetPosition(0, edges[i].GetPosition(0) + (corners[(i - 1 + 6) % 6] - (Vector2)edges[i].GetPosition(0)) * 0.05f * (Time.deltaTime / 0.016f));
                edges[i].SetPosition(1, edges[i].GetPosition(1) + (corners[i] - (Vector2)edges[i].GetPosition(1)) * 0.05f * (Time.deltaTime / 0.016f));
            }
            // When side 0's end is within 0.2 of corner 0, all lines snap to their corners.
            if (Vector3.Distance(edges[0].GetPosition(1), corners[0]) < 0.2f)
            {
                grown = true;
                for (int i = 0; i < sides; i++)
                {
                    line.SetPosition(i, corners[i]);
                    edges[i].SetPosition(0, corners[(i - 1 + 6) % 6]);
                    edges[i].SetPosition(1, corners[i]);
                }
            }
        }


        for (int i = 0; i < sides; i++)
        {
            if (edgeTypes[i] == Edge.Wall)
            {
                // Walls are set to -1 every frame, so they raise the score multiplier without
                // adding to the side count.
                filled[i] = -1;
            }
            // This local hides the field selected; it is true when the selected shape sits in this
            // tile.
            bool selected = (Services.GameController.selectedAnything && Services.GameController.selectedShape.hex == this);

            bool shouldBeOn = false;
            bool shouldBeDot = false;

            int side = (i + 3) % 6;
            if (Services.GameController.selectedAnything)
            {
                // If the neighbour across side i holds the selected shape and couldGo is set for
                // that neighbour's side facing here, the side is lit as a dot. For example, side 0
                // checks couldGo[3].
                if (neighbors[i] == Services.GameController.selectedShape.hex && Services.GameController.couldGo[side])
                {
                    shouldBeOn = true;
                    shouldBeDot = true;
                }

                // With doDots off, the selected shape's own tile lights each open side, and
                // DrawEdge stretches that side toward the neighbour's inner point.
                if (!doDots && Services.GameController.selectedShape.hex == this && Services.GameController.couldGo[i])
                {
                    shouldBeOn = true;
                }
            }

            if (edgeTypes[i] == Edge.Wall)
            {
                DrawWall(i);
                wallMiddles[i].startColor = Services.Visuals.backgroundColor;
                wallMiddles[i].endColor = Services.Visuals.backgroundColor;
            }
            else if (edgeTypes[i] == Edge.Hole)
            {
                DrawHole(i, shouldBeOn, shouldBeDot);
            }
            else
            {
                DrawEdge(i, shouldBeOn, shouldBeDot);
            }

            // During clearing, side lines fade to the background colour and their width eases
            // toward zero.
            if (Services.GameController.clearing)
            {
                edges[i].startColor = Services.Visuals.LerpColor(edges[i].startColor, Services.Visuals.backgroundColor);
                edges[i].endColor = edges[i].startColor;

                edges[i].startWidth += (0 - edges[i].startWidth) * 0.1f * (Time.deltaTime / 0.016f);
                edges[i].endWidth = edges[i].startWidth;
            }
            else
            {
                edges[i].startColor = Services.Visuals.tileColor;
                edges[i].endColor = edges[i].startColor;
                // When not clearing, the z value is reset to 0. Filled normal sides move to z 1
                // and take filledColor.
                edges[i].transform.position = new Vector3(edges[i].transform.position.x, edges[i].transform.position.y, 0);
                if (edgeTypes[i] == Edge.Normal)
                {
                    if (filled[i] >= -1)
                    {
                        edges[i].startColor = Services.Visuals.filledColor;
                        edges[i].endColor = edges[i].startColor;
                        edges[i].transform.position = new Vector3(edges[i].transform.position.x, edges[i].transform.position.y, 1);
                    }
                }
            }

            if (hasBorderWall[i])
            {
                // Border-wall width eases to half of hexWidth scaled by half the grid size.
                float borderWallWidth = Services.Visuals.hexWidth / 2f * (Services.GameController.grid.size / 2f);
                borderWalls[i].startWidth += (borderWallWidth - borderWalls[i].startWidth) * 0.1f * (Time.deltaTime / 0.016f);
                borderWalls[i].endWidth = borderWalls[i].startWidth;

                bool borderWallFar = false;
                bool borderOtherSide = false;

                if (selected)
                {
                    // The stub is redirected only when the selected shape is in this tile and
                    // either this side is unlit with filled[i] below -1, or the shape sits at
                    // corner slot i. The check below then cancels the redirect unless the shape's
                    // slot is i or (i+1)%6, or if the shape is in the centre.
                    if ((!shouldBeOn && filled[i] < 0) || Services.GameController.selectedShape.innerPoint == i)
                    {
                        borderWallFar = true;
                        if (Services.GameController.selectedShape.innerPoint == i )
                        {
                            borderOtherSide = false;
                        } else if (Services.GameController.selectedShape.innerPoint == (i + 1 + 6) % 6)
                        {
                            borderOtherSide = true;
                        }
                        else
                        {
                            borderWallFar = false;
                        }
                        if (Services.GameController.selectedShape.innerPoint == 6)
                        {
                            borderWallFar = false;
                        }
                        if (borderWallFar)
                        {
                            if (i != Services.GameController.selectedShape.innerPoint)
                            {
                                // When the shape's slot is the next index, the redirect is also
                                // cancelled if this side is filled.
                                if (filled[i] >= -1)
                                {
                                    borderWallFar = false;
                                }
                            }
                        }
                    }
                }

                if (borderWallFar)
                {
                    Vector2 cornerPlus1;
                    if (borderOtherSide)
                    {
                        // With the shape at slot i+1, the stub aims at the midpoint of corners i-1
                        // and i. For example, for i=1 and slot 2, it aims between corners 0 and 1.
                        // Otherwise it aims between corners i and i+1.
                        cornerPlus1 = (corners[i] + corners[((i - 1) + 6) % 6]) * 0.5f;
                    }
                    else
                    {
                        cornerPlus1 = (corners[i] + corners[(i + 1) % 6]) * 0.5f;
                    }
                    // The redirected stub runs from halfway to the full distance toward that
                    // midpoint.
                    borderWalls[i].SetPosition(0, borderWalls[i].GetPosition(0) + (((Vector3)cornerPlus1 * 0.5f) - borderWalls[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                    borderWalls[i].SetPosition(1, borderWalls[i].GetPosition(1) + (((Vector3)cornerPlus1 * 1f) - borderWalls[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
                }
                else
                {
                    // By default, the stub runs from 0.5 to 0.65 of the way from the centre to
                    // corner i.
                    borderWalls[i].SetPosition(0, borderWalls[i].GetPosition(0) + (((Vector3)corners[i] * 0.5f) - borderWalls[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                    borderWalls[i].SetPosition(1, borderWalls[i].GetPosition(1) + (((Vector3)corners[i] * 0.65f) - borderWalls[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));

                }
            }
        }

        if (destroying)
        {
            grown = true;
            for (int i = 0; i < sides; i++)
            {
                // All lines shrink 25% toward the centre each frame, with no frame-time scaling.
                line.SetPosition(i, line.GetPosition(i) + (Vector3.zero - line.GetPosition(i)) * 0.25f);
                edges[i].SetPosition(0, edges[i].GetPosition(0) + (Vector3.zero - edges[i].GetPosition(0)) * 0.25f);
                edges[i].SetPosition(1, edges[i].GetPosition(1) + (Vector3.zero - edges[i].GetPosition(1)) * 0.25f);
            }
            // Score is paid once, when the first outline point comes within 0.7 of the centre.
            // Removing the tile from the list stops a second payment, and nothing is added unless
            // won is true.
            if (Vector3.Distance(line.GetPosition(0), Vector3.zero) < 0.7f)
            {
                if (Services.GameController.clearNextLevel)
                {
                    if (Services.GameController.scoredHexes.Contains(this))
                    {
                        Services.GameController.addScore += (Services.GameController.won ? score : 0);
                        Services.GameController.scoredHexes.Remove(this);
                    }
                } else
                {
                    if (Services.GameController.hexes.Contains(this))
                    {
                        Services.GameController.hexes.Remove(this);
                        Services.GameController.addScore += (Services.GameController.won ? score : 0);
                    }
                }
            }
            // The tile is destroyed only once that point is within 0.1 of the centre.
            if (Vector3.Distance(line.GetPosition(0), Vector3.zero) < 0.1f)
            {
                Destroy(gameObject);
                Services.Haptics.Play(HapticType.Impact);
            }
        }

        if (textDisplay != null)
        {
            textDisplay.color = Services.Visuals.LerpColor(textDisplay.color, Services.Visuals.connectorColor);
            textDisplay.gameObject.SetActive(Services.GameController.showScore);
        }
    }

    public bool InBounds(Vector2 checkPos)
    {
        // A circle test with radius size around the world position. Corners lie exactly on that
        // circle, so points just outside the hexagon's sides still count as inside.
        if (Vector2.Distance(checkPos, transform.position) <= size)
        {
            return true;
        }
        return false;
    }

    public int CheckClickWalls(Vector2 checkPos)
    {
        // Converted to an offset from the tile by subtraction only; rotation and scale are not
        // applied.
        checkPos -= (Vector2)transform.position;
        for (int i = 0; i < 6; i++)
        {
            // Hits are tested against each side line's current midpoint, which moves while the
            // line is highlighted or animating. The first side within size/6 wins, and -1 means no
            // hit.
            Vector2 wallCenter = (edges[i].GetPosition(0) + edges[i].GetPosition(1)) / 2f;
            float wallArea = size / 6f;
            if (Vector2.Distance(checkPos, wallCenter) < wallArea)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Counts non-wall sides that are filled and adds 0.25 to the multiplier for each slot at
    /// exactly -1. For example, three filled normal sides at -1 plus one wall give count 3 and a
    /// multiplier of 2, so the result is ceil(scoreSheet[3] × 2). The centre slot is never counted.
    /// </summary>
    public int GetScore()
    {
        score = 0;

        float multi = 1f;
        for (int i = 0; i < sides; i++)
        {
            if (filled[i] == -1)
            {
                multi += 0.25f;
            }
            if (filled[i] >= -1 && edgeTypes[i] != Edge.Wall)
            {
                score += 1;
            }
        }

        return Mathf.CeilToInt(Services.GameController.scoreSheet[score] * multi);
    }

    public int PredictScore(bool end)
    {
        // Starts at 1, so the count includes one extra side; with all six sides counting, the
        // index into scoreSheet reaches 7.
        score = 1;

        float multi = 1f;

        // Ending on this tile adds another 0.25 to the multiplier.
        if (end)
        {
            multi += 0.25f;
        }

        for (int i = 0; i < sides; i++)
        {
            if (filled[i] == -1)
            {
                multi += 0.25f;
            }
            if (filled[i] >= -1 && edgeTypes[i] != Edge.Wall)
            {
                score += 1;
            }
        }

        return Mathf.CeilToInt(Services.GameController.scoreSheet[score] * multi);
    }

    public void Destroy()
    {
        // Calling with an argument binds to Unity's static Object.Destroy, not to this
        // parameterless method.
        Destroy(gameObject);
        Services.Haptics.Play(HapticType.Impact);
    }

    void DrawEdge(int i, bool shouldBeOn, bool shouldBeDot)
    {
        int side = (i + 3) % 6;
        if (shouldBeOn)
        {
            edges[i].sortingLayerName = "Shape";
            // A lit side is twice the resting width. In assistMode it pulses ±33% with sin(2.75 ×
            // time).
            float edgeWidth = Services.Visuals.hexWidth * (Services.GameController.grid.size / 2f);

            if (Services.GameController.assistMode)
            {
                edgeWidth = Services.Visuals.hexWidth * (Services.GameController.grid.size / 2f);
                edgeWidth += edgeWidth * 0.33f * Mathf.Sin(Time.time * 2.75f);
            }

            edges[i].startWidth += (edgeWidth - edges[i].startWidth) * 0.1f * (Time.deltaTime / 0.016f);
            edges[i].endWidth = edges[i].startWidth;

            if (shouldBeDot)
            {
                // A dot pulls both ends to this tile's inner point for the side, so the line shows
                // as a round blob the width of the line.
                edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)innerPoints[i] - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)innerPoints[i] - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
            }
            else
            {
                // Both ends go to the neighbour's inner point facing this tile. That point is
                // moved into this tile's frame by adding the neighbour's position and subtracting
                // this tile's own.
                edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)neighbors[i].innerPoints[side] + neighbors[i].transform.position - transform.position - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)neighbors[i].innerPoints[side] + neighbors[i].transform.position - transform.position - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
            }
        }
        else
        {
            edges[i].sortingLayerName = "Hex";
            float edgeWidth = Services.Visuals.hexWidth / 2f * (Services.GameController.grid.size / 2f);
            if (filled[i] >= -1)
            {
                // At rest, filled sides are drawn at 0.69 of the normal half width.
                edgeWidth *= filledThickness;
            }

            // Resting width eases 10% per frame, without frame-time scaling.
            edges[i].startWidth += (edgeWidth - edges[i].startWidth) * 0.1f;
            edges[i].endWidth = edges[i].startWidth;

            Vector3 cornerOne = corners[(i - 1 + 6) % 6];
            Vector3 cornerTwo = corners[i];

            edges[i].SetPosition(0, edges[i].GetPosition(0) + (cornerOne - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
            edges[i].SetPosition(1, edges[i].GetPosition(1) + (cornerTwo - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
        }
    }

    void DrawWall(int i)
    {
        float fullWallWidth = Services.GameController.wallSize;
        float shorten = Services.GameController.shortenPercent;
        float middleWide = Services.GameController.interiorSize;
        float shortenMiddle = Services.GameController.shortPercentForWallMiddle;

        edges[i].sortingLayerName = "Hex";
        float newWidth = Services.Visuals.hexWidth / 2f * (Services.GameController.grid.size / 2f);
        // A wall added in the editor had no middle line at SetUp.
        if (wallMiddles[i] == null)
        {
            wallMiddles[i] = Instantiate(debugLinePrefab, transform).GetComponent<LineRenderer>();
            wallMiddles[i].sortingLayerName = "Shape";
        }
        {
            wallMiddles[i].startWidth += ((newWidth * middleWide) - wallMiddles[i].startWidth) * 0.1f;
            wallMiddles[i].endWidth = wallMiddles[i].startWidth;
        }
        newWidth *= fullWallWidth;
        edges[i].startWidth += (newWidth - edges[i].startWidth) * 0.1f;
        edges[i].endWidth = edges[i].startWidth;

        Vector2 cornerOne = corners[(i - 1 + 6) % 6];
        Vector2 cornerTwo = corners[i];
        Vector2 wallDir = cornerOne - cornerTwo;
        cornerTwo = cornerTwo + wallDir * shorten;
        cornerOne = cornerOne - wallDir * shorten;

        edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)cornerOne - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
        edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)cornerTwo - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));


        cornerOne = corners[(i - 1 + 6) % 6];
        cornerTwo = corners[i];
        // The inner line is shortened by its own fraction, so it can sit inside the outer wall and
        // be drawn over it.
        cornerTwo = cornerTwo + wallDir * shortenMiddle;
        cornerOne = cornerOne - wallDir * shortenMiddle;

        wallMiddles[i].SetPosition(0, wallMiddles[i].GetPosition(0) + ((Vector3)cornerOne - wallMiddles[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
        wallMiddles[i].SetPosition(1, wallMiddles[i].GetPosition(1) + ((Vector3)cornerTwo - wallMiddles[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
    }

    void DrawHole(int i, bool shouldBeOn, bool shouldBeDot)
    {
        int side = (i + 3) % 6;
        if (shouldBeOn)
        {
            // The sorting layer is set by numeric ID here instead of by name.
            edges[i].sortingLayerID = 2;
            float edgeWidth = Services.Visuals.hexWidth * (Services.GameController.grid.size / 2f); edges[i].startWidth += (edgeWidth - edges[i].startWidth) * 0.1f * (Time.deltaTime / 0.016f);
            edges[i].endWidth = edges[i].startWidth;
            if (shouldBeDot)
            {
                edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)innerPoints[i] - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                // The dot end is drawn at half of the inner point, so a lit hole shows as a short
                // line toward the centre.
                edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)innerPoints[i] * 0.5f - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
            }
            else
            {
                edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)neighbors[i].innerPoints[side] + neighbors[i].transform.position - transform.position - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
                edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)neighbors[i].innerPoints[side] * 0.5f + neighbors[i].transform.position - transform.position - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
            }
        }
        else
        {
            edges[i].sortingLayerID = 0;
            // An unlit hole has zero width, so it is invisible. Its ends still track the corners,
            // so a later highlight animates from the side.
            edges[i].startWidth = 0;
            edges[i].endWidth = edges[i].startWidth;
            edges[i].SetPosition(0, edges[i].GetPosition(0) + ((Vector3)corners[(i - 1 + 6) % 6] - edges[i].GetPosition(0)) * 0.1f * (Time.deltaTime / 0.016f));
            edges[i].SetPosition(1, edges[i].GetPosition(1) + ((Vector3)corners[i] - edges[i].GetPosition(1)) * 0.1f * (Time.deltaTime / 0.016f));
        }
    }
}
