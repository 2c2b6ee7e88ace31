/*
 * Records one step of a shape into a neighbouring hex and applies or reverses it on the live
 * board. MoveData is the serializable form, holding positions in Services.GameController.shapes
 * and hexes, so it only rebuilds correctly against lists in the same order. Do advances the shape
 * one hex, lengthening its Connector trail and removing a side; Undo reverses that, and
 * rollingBack makes each method run the opposite branch. In filled, Do accepts a target only below
 * -1, marks the shape's slot -1 and links two fromHex slots to each other; the reversing branches
 * write -2 back.
 */
using UnityEngine;

[System.Serializable]
public class MoveData
{
    public MoveData(Move move)
    {
        sn = Services.GameController.shapes.IndexOf(move.shape);
        fhn = Services.GameController.hexes.IndexOf(move.fromHex);
        fhnip = move.fromHexInnerPoint;
        thn = Services.GameController.hexes.IndexOf(move.toHex);
        thnip = move.toHexInnerPoint;
    }

    public Move toMove()
    {
        // Returns null when a stored index is past the end of the current lists, as when the board
        // holds fewer shapes or hexes than when saved.
        if (sn > Services.GameController.shapes.Count - 1)
        {
            return null;
        }
        Shape shape = Services.GameController.shapes[sn];
        if (fhn > Services.GameController.hexes.Count - 1)
        {
            return null;
        }
        Hex fromHex = Services.GameController.hexes[fhn];
        if (thn > Services.GameController.hexes.Count - 1)
        {
            return null;
        }
        Hex toHex = Services.GameController.hexes[thn];
        Move move = new Move(shape, fromHex, fhnip, toHex, thnip);
        return move;
    }

    /// <summary>
    /// sn, fhn and thn are list positions set by the constructor; fhnip and thnip are inner point
    /// indices.
    /// </summary>
    public int sn, fhn, fhnip, thn, thnip;
}

public class Move
{
    public Shape shape;
    public Hex fromHex, toHex;
    public int fromHexInnerPoint, toHexInnerPoint;
    public bool rollingBack = false;
    public Move(Shape shape, Hex fromHex, int fromHexInnerPoint, Hex toHex, int toHexInnerPoint)
    {
        this.shape = shape;
        this.fromHex = fromHex;
        this.fromHexInnerPoint = fromHexInnerPoint;
        this.toHex = toHex;
        this.toHexInnerPoint = toHexInnerPoint;
        this.rollingBack = false;
    }

    /// <summary>
    /// Returns false, before changing anything, when toHex is not a neighbour of fromHex, the shape
    /// has 1 side or fewer, or the target slot is not below -1.
    /// </summary>
    public bool Do()
    {
        if (!rollingBack)
        {
            bool valid = false;
            for (int i = 0; i < fromHex.neighbors.Length; i++)
            {
                if (fromHex.neighbors[i] == toHex)
                {
                    valid = true;
                    break;
                }
            }
            if(!valid)
            {
                return false;
            }
            // A 2-sided shape can still move and drops to 1 side, after which any further move is
            // refused.
            if (shape.sides - 1 < 1)
            {
                return false;
            }
            if (toHex.filled[toHexInnerPoint] >= -1)
            {
                return false;
            }
            // The first move creates the connector with fromHex as its first entry; each move then
            // appends toHex, so n moves leave n + 1 entries.
            if (!shape.hasConnector)
            {
                shape.hasConnector = true;
                GameObject conn = GameObject.Instantiate(Services.GameController.connectorPrefab, Services.GameController.grid.transform);
                shape.connector = conn.GetComponent<Connector>();
                shape.connector.shape = shape;
            
                shape.connector.hexConnected.Add(fromHex);
                shape.connector.connectedInnerPoints.Add(fromHexInnerPoint);
                shape.connector.SetUp();
            }
            shape.connector.hexConnected.Add(toHex);
            shape.connector.connectedInnerPoints.Add(toHexInnerPoint);
            // With fromHexInnerPoint 6 and toHexInnerPoint 2, this sets fromHex.filled[6] = 5,
            // fromHex.filled[5] = 6 and toHex.filled[2] = -1.
            fromHex.filled[fromHexInnerPoint] = (toHexInnerPoint + 3) % 6;
            fromHex.filled[(toHexInnerPoint + 3) % 6] = fromHexInnerPoint;
            toHex.filled[toHexInnerPoint] = -1;
            shape.innerPoint = toHexInnerPoint;
            shape.sides--;
            shape.SetUpShape();
            shape.hex = toHex;
            shape.transform.parent = toHex.transform;
            shape.transform.localPosition = toHex.innerPoints[toHexInnerPoint];
        }
        else
        {
            // The second-to-last trail point is read before the last entry is removed; the
            // connector is destroyed once fewer than two entries remain.
            int movingTowards = shape.connector.connectedInnerPoints[shape.connector.connectedInnerPoints.Count - 2];
            if (shape.hasConnector)
            {
                shape.connector.hexConnected.RemoveAt(shape.connector.hexConnected.Count - 1);
                shape.connector.connectedInnerPoints.RemoveAt(shape.connector.connectedInnerPoints.Count - 1);
                if(shape.connector.hexConnected.Count < 2)
                {
                    shape.hasConnector = false;
                    GameObject.Destroy(shape.connector.gameObject);
                    shape.connector = null;
                }
            }
            fromHex.filled[fromHexInnerPoint] = -2;
            toHex.filled[(fromHexInnerPoint + 3) % 6] = -2;
            shape.sides++;
            shape.hex = toHex;
            shape.innerPoint = movingTowards;
            shape.SetUpShape();
            shape.transform.parent = toHex.transform;
            shape.transform.localPosition = toHex.innerPoints[shape.innerPoint];
        }
        return true;
    }

    public void Undo()
    {
        if(rollingBack)
        {
            // Re-extends the trail from toHex back to fromHex, mirroring the forward branch of Do.
            if (!shape.hasConnector)
            {
                shape.hasConnector = true;
                GameObject conn = GameObject.Instantiate(Services.GameController.connectorPrefab, Services.GameController.grid.transform);
                shape.connector = conn.GetComponent<Connector>();
                shape.connector.shape = shape;
            
                shape.connector.hexConnected.Add(toHex);
                shape.connector.connectedInnerPoints.Add(shape.innerPoint);
                shape.connector.SetUp(); 
            }
            shape.connector.hexConnected.Add(fromHex);
            shape.connector.connectedInnerPoints.Add(fromHexInnerPoint);
            toHex.filled[shape.innerPoint] = (fromHexInnerPoint+3)%6;
            toHex.filled[(fromHexInnerPoint + 3) % 6] = shape.innerPoint;
            fromHex.filled[fromHexInnerPoint] = -1;
            shape.innerPoint = fromHexInnerPoint;
            shape.sides--;
            shape.SetUpShape();
            shape.hex = fromHex;
            shape.transform.parent = fromHex.transform;
            shape.transform.localPosition = fromHex.innerPoints[fromHexInnerPoint];
        }
        else
        {
            // Without a connector the shape returns to inner point 0; back at its original side
            // count it takes inner point 6, though it is still positioned at
            // innerPoints[movingTowards].
            int movingTowards = 0;
            if (shape.hasConnector)
            {
                shape.connector.hexConnected.RemoveAt(shape.connector.hexConnected.Count - 1);
                movingTowards = shape.connector.connectedInnerPoints[shape.connector.connectedInnerPoints.Count - 2];
                shape.connector.connectedInnerPoints.RemoveAt(shape.connector.connectedInnerPoints.Count - 1);
                if(shape.connector.hexConnected.Count < 2)
                {
                    shape.hasConnector = false;
                    GameObject.Destroy(shape.connector.gameObject);
                    shape.connector = null;
                }
            }
            // Undoes the three filled writes of Do: the target slot and the second fromHex slot go
            // back to -2, and fromHexInnerPoint becomes -1 again.
            toHex.filled[toHexInnerPoint] = -2;
            fromHex.filled[(toHexInnerPoint + 3) % 6] = -2;
            fromHex.filled[fromHexInnerPoint] = -1;
            shape.sides++;
            shape.innerPoint = movingTowards;
            if (shape.sides == shape.originalSides)
            {
                shape.innerPoint = 6;
            }
            shape.SetUpShape();
            shape.hex = fromHex;
            shape.transform.parent = fromHex.transform;
            shape.transform.localPosition = fromHex.innerPoints[movingTowards];
        }
    }
}
