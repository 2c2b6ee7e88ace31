/*
 * Draws and animates a polyline that runs from a shape's original hex, through a chain of hexes,
 * to a corner of the shape. It uses a LineRenderer plus a child anchor renderer. SetUp must run
 * first: it fetches both renderers, sizes them from the grid size and assigns the connector
 * material. While the grid or menu moves, Update snaps the points into place through DrawLine.
 * Otherwise it destroys the object if the chain's first hex is null or finished or the shape has
 * no original hex, and if not, eases colour, width and points toward their targets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System;

public class Connector : MonoBehaviour
{
	public Shape shape;
	public LineRenderer line;
	/// <summary>
	/// Child 0's renderer, kept at twice the line's width and switched off by every full Update.
	/// </summary>
	LineRenderer anchor;
	public List<Vector2> linePositions;
	public List<Hex> hexConnected;
	/// <summary>
	/// Parallel to hexConnected: for each hex, the side (0 to 5) of its innerPoints that leads to
	/// the next hex, also used as the index into that hex's neighbors.
	/// </summary>
	public List<int> connectedInnerPoints;

	public void SetUp()
	{
		line = GetComponent<LineRenderer>();
		anchor = transform.GetChild(0).GetComponent<LineRenderer>();
		// For example, a grid size of 2 gives 0.25 * 2 * 0.65 = 0.325.
		line.startWidth = 0.25f * Services.GameController.grid.size * 0.65f;
		// A connector on an ungrown hex starts at zero width, and Update then eases it toward its
		// full width.
		if (!shape.hex.grown) line.startWidth = 0;
		line.endWidth = line.startWidth;
		anchor.startWidth = line.startWidth * 2;
		anchor.endWidth = anchor.startWidth;
		line.startColor = Services.Visuals.shapeColor;
		line.endColor = line.startColor;
		anchor.startColor = line.startColor;
		anchor.endColor = line.startColor;

		line.material = Services.GameController.lineConnectorMaterial;
		// The shader blends between these two colours, so _Original must follow the line colour
		// whenever that colour changes.
		line.material.SetColor("_Original", line.startColor);
		line.material.SetColor("_New", Services.Visuals.palette.winColor);
	}

	public void Update()
	{
		if (Services.GameController.paused) return;
		// Set every frame so that a palette change to the win colour reaches the shader.
		line.material.SetColor("_New", Services.Visuals.palette.winColor);

		// The grid counts as moving while its first hex is not yet in place.
		bool gridMoving = Services.GameController.hexes.Count > 0 && !Services.GameController.hexes[0].inPlace;
		if (gridMoving || Services.GameController.menuOn || Services.GameController.menuMoving)
		{
			// Points are snapped with no easing, so the line stays attached while everything
			// shifts.
			DrawLine();
			line.startColor = shape.sides == 1 ? Services.Visuals.connectorColor : Services.Visuals.shapeColor;
			line.endColor = line.startColor;
			line.material.SetColor("_Original", line.startColor);

			line.startWidth = Services.Visuals.connectorWidth * Services.GameController.grid.size * 0.65f;
			line.endWidth = line.startWidth;
			return;
		}
		linePositions.Clear();
		// Each of these three checks ends the frame after destroying the connector, before any hex
		// or shape field is read.
		if (hexConnected[0] is null)
		{
			Destroy(gameObject);
			return;
		}

		if (hexConnected[0].finished)
		{
			Destroy(gameObject);
			return;
		}

		if (shape is null || shape.originalHex is null)
		{
			Destroy(gameObject);
			return;
		}

		var selfConnector = shape.sides == 1;

		Color set = selfConnector ? Services.Visuals.connectorColor : Services.Visuals.shapeColor;
		if (shape.selected) set = Services.Visuals.selectedColor;
		line.startColor = Services.Visuals.LerpColor(line.startColor, set);
		line.endColor = line.startColor;
		line.enabled = true;
		anchor.enabled = false;

		// While clearing outside a play-through, the colour still fades, but the geometry is left
		// frozen.
		if (Services.GameController.clearing && !Services.GameController.playThrough) return;

		// When the chain grows, the new slots are seeded before easing starts. Four slots all
		// start at the original hex's centre (inner point 6). Going from 4 to 6 slots, slots 3 to
		// 5 copy slot 3, the old end, so the new segment grows outward from there.
		if (line.positionCount < hexConnected.Count * 2)
		{
			line.positionCount = hexConnected.Count * 2;
			if (line.positionCount == 4)
			{
				line.SetPosition(0, shape.originalHex.transform.TransformPoint(shape.originalHex.innerPoints[6]));
				line.SetPosition(1, line.GetPosition(0));
				line.SetPosition(2, line.GetPosition(0));
				line.SetPosition(3, line.GetPosition(0));
			}
			else
			{
				line.SetPosition(line.positionCount - 1, line.GetPosition(line.positionCount - 3));
				line.SetPosition(line.positionCount - 2, line.GetPosition(line.positionCount - 3));
				line.SetPosition(line.positionCount - 3, line.GetPosition(line.positionCount - 3));
			}
		}

		// When the chain shrinks, this only drops the trailing points.
		line.positionCount = hexConnected.Count * 2;

		// The anchor is placed at the line's end and pointed one unit forward, but it stays
		// disabled.
		if (shape.sides == 1)
		{
			anchor.enabled = false;
			anchor.SetPosition(0, line.GetPosition(line.positionCount - 1));
			anchor.SetPosition(1, line.GetPosition(line.positionCount - 1) + Vector3.forward);
			anchor.startColor = line.startColor;
			anchor.endColor = line.endColor;
		}

		var width = Services.Visuals.connectorWidth * Services.GameController.grid.size * 0.65f;
		// Frame-rate-scaled easing covers 10% of the remaining gap per 16 ms. From 0 toward 0.3,
		// one 60 fps frame gives about 0.03.
		line.startWidth += (width - line.startWidth) * 0.1f * (Time.deltaTime / 0.016f);
		line.endWidth = line.startWidth;
		anchor.startWidth = line.startWidth * 2;
		anchor.endWidth = anchor.startWidth;

		Vector3 lastHexPosition = Vector3.zero;
		var index = 0;
		for (int i = 0; i < hexConnected.Count; i++)
		{
			var h = hexConnected[i];
			Vector3 position;
			Vector3 bendPosition = Vector3.zero;
			Vector3 neighborPosition = Vector3.zero;
			// The last hex ends on the shape. The chain is written as one point for the first hex,
			// two for each middle hex and three for the last, so n hexes (n of at least 2) fill 2n
			// slots.
			if (i == hexConnected.Count - 1)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var nearestDistance = 1000f;
				var shapeCorner = 0;
				// Picks the shape corner nearest to the previous hex's exit point. A two-sided
				// shape always uses point 1, and a one-sided shape uses point 0.
				if (shape.sides > 2)
				{
					for (int corner = 0; corner < shape.corners.Length; corner++)
					{
						if (Vector3.Distance(shape.transform.TransformPoint(shape.corners[corner]), lastHexPosition) < nearestDistance)
						{
							nearestDistance = Vector3.Distance(shape.transform.TransformPoint(shape.corners[corner]), lastHexPosition);
							shapeCorner = corner;
						}
					}
				}
				else if (shape.sides == 2) shapeCorner = 1;
				// The endpoint is the chosen point of the shape's own line, read in the shape's
				// local space and converted to world space.
				position = shape.transform.TransformPoint(shape.line.GetPosition(shapeCorner));
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				// (inner + 3) % 6 is the opposite side, so this is the matching point on the
				// neighbour across the shared edge. For example, side 1 pairs with the neighbour's
				// side 4.
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
				var center = h.transform.TransformPoint(h.innerPoints[6]);
				var hexPosition = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				// By default, the bend sits halfway between the neighbour point and the shape
				// corner.
				bendPosition = neighborPosition + (position - neighborPosition) * 0.5f;

				var angle = Vector3.Angle(transform.up, position - center);
				var angleHexPosition = Vector3.Angle(transform.up, hexPosition - center);
				// Both angles are unsigned angles from transform.up, so adding 180 cancels out.
				// The check passes when the hex-centre-to-shape direction is 30 degrees or more
				// away from the hex-centre-to-exit direction.
				var angleCheck = !(angle + 180 < angleHexPosition + 180 + 30f && angle + 180 > angleHexPosition + 180f - 30f);

				var connectorCheck = Vector3.Distance(h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]), shape.transform.position) > 1f;
				var neighborCheck = Vector3.Distance(position, neighborPosition) > Vector3.Distance(bendPosition, neighborPosition);
				// While the shape is selected and sits away from the exit point, the bend moves
				// onto the hex's exit point so the line leaves along that side.
				if (connectorCheck && neighborCheck && angleCheck && shape.selected) bendPosition = hexPosition;
				// Per 16 ms frame, the endpoint closes 60% of its gap, the bend 20% and the
				// neighbour point 10%. While the menu moves, all three closing rates become 120%,
				// 80% and 40%.
				if (hexConnected[0].grown)
				{
					position = line.GetPosition(index + 2) + (position - line.GetPosition(index + 2)) * 0.3f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 2f);
					bendPosition = (line.GetPosition(index + 1) + (bendPosition - line.GetPosition(index + 1)) * 0.2f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f));
					neighborPosition = line.GetPosition(index) + (neighborPosition - line.GetPosition(index)) * 0.1f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f);
				}
			}
			else if (i != 0)
			{
				// A middle hex contributes the two points of the edge it shares with its next
				// neighbour.
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
				if (hexConnected[0].grown)
				{
					// Both points close 20% of their gap per 16 ms frame, or 80% while the menu
					// moves.
					position = line.GetPosition(index + 1) + (position - line.GetPosition(index + 1)) * 0.2f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f);
					neighborPosition = line.GetPosition(index) + (neighborPosition - line.GetPosition(index)) * 0.2f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f);
				}
			}
			else position = shape.originalHex.transform.TransformPoint(shape.originalHex.innerPoints[6]);

			if (i == hexConnected.Count - 1)
			{
				line.SetPosition(index, neighborPosition);
				index++;
				line.SetPosition(index, bendPosition);
				index++;
				line.SetPosition(index, position);
			}
			else if (i != 0)
			{
				line.SetPosition(index, neighborPosition);
				index++;
				line.SetPosition(index, position);
				index++;
			}
			else
			{
				line.SetPosition(index, position);
				index++;
			}

			// Stored so that the last hex can find the shape corner nearest to it.
			lastHexPosition = position;
		}

		// Pushes the eased colour to the shader after the points are set.
		line.material.SetColor("_Original", line.startColor);
	}

	/// <summary>
	/// Computes the same target points as Update but writes them directly, with no easing. It
	/// relies on positionCount already holding at least 2n slots, since it never resizes the line.
	/// </summary>
	public void DrawLine()
	{
		Vector3 lastHexPosition = Vector3.zero;
		var index = 0;
		for (int i = 0; i < hexConnected.Count; i++)
		{
			var h = hexConnected[i];
			Vector3 position;
			Vector3 bendPosition = Vector3.zero;
			Vector3 neighborPosition = Vector3.zero;
			if (i == hexConnected.Count - 1)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var nearestDistance = 1000f;
				var shapeCorner = 0;
				if (shape.sides > 2)
				{
					for (int corner = 0; corner < shape.corners.Length; corner++)
					{
						if (Vector3.Distance(shape.transform.TransformPoint(shape.corners[corner]), lastHexPosition) < nearestDistance)
						{
							nearestDistance = Vector3.Distance(shape.transform.TransformPoint(shape.corners[corner]), lastHexPosition);
							shapeCorner = corner;
						}
					}
				}
				else if (shape.sides == 2) shapeCorner = 1;
				position = shape.transform.TransformPoint(shape.line.GetPosition(shapeCorner));
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
				var center = h.transform.TransformPoint(h.innerPoints[6]);
				var hexPosition = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				bendPosition = neighborPosition + (position - neighborPosition) * 0.5f;

				var angle = Vector3.Angle(transform.up, position - center);
				var angleHexPosition = Vector3.Angle(transform.up, hexPosition - center);
				var angleCheck = !(angle + 180 < angleHexPosition + 180 + 30f && angle + 180 > angleHexPosition + 180f - 30f);

				var connectorCheck = Vector3.Distance(h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]), shape.transform.position) > 1f;
				var neighborCheck = Vector3.Distance(position, neighborPosition) > Vector3.Distance(bendPosition, neighborPosition);
				if (connectorCheck && neighborCheck && angleCheck && shape.selected) bendPosition = hexPosition;
			}
			else if (i != 0)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
			}
			else position = shape.originalHex.transform.TransformPoint(shape.originalHex.innerPoints[6]);

			if (i == hexConnected.Count - 1)
			{
				line.SetPosition(index, neighborPosition);
				index++;
				line.SetPosition(index, bendPosition);
				index++;
				line.SetPosition(index, position);
			}
			else if (i != 0)
			{
				line.SetPosition(index, neighborPosition);
				index++;
				line.SetPosition(index, position);
				index++;
			}
			else
			{
				line.SetPosition(index, position);
				index++;
			}

			lastHexPosition = position;
		}
	}
}
