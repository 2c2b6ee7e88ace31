using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System;

public class PreviousLevelButton : MonoBehaviour
{
	public float size;
	public List<LineRenderer> lines;
	public Vector2[] xCorners;
	public Vector2[] checkCorners;

	bool hit;
	float lineWidth;
	void Start()
	{
		// The inspector size is scaled into a world radius for the tap test, as half the grid's
		// hex size times this factor.
		size = size * Services.GameController.grid.size / 2f;
		lines[0].startWidth = 0;
		lineWidth = lines[0].startWidth;
		lines[0].endWidth = lines[0].startWidth;
		lines[1].startWidth = lines[0].startWidth;
		lines[1].endWidth = lines[1].startWidth;

		if (Services.GameController.grid.landscape)
		{
			transform.position =
					new Vector3((Services.GameController.grid.width * 0.5f - 0.5f) * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0;
		}
		else
		{
			transform.position =
					new Vector3(- 0.8f * Services.GameController.grid.horizontalDistance, -(float) Services.GameController.grid.height * 0.5f * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.5f;
			transform.position += Vector3.left * Services.GameController.grid.horizontalDistance * 0.05f;
		}

		// The height is pinned to -17 whatever the layout gave.
		transform.position = new Vector3(transform.position.x, -17f, transform.position.z);
	}

	void Update()
	{
		if (Services.GameController.paused) return;
		bool on = false;
		switch (Services.GameController.gameMode)
		{
			case GameMode.Levels:
				on = Services.GameController.grid.movesLoaded;
				break;
			case GameMode.LevelEditor:
				on = true;
				break;
			case GameMode.Endless:
				on = true;
				break;
			case GameMode.GameModeSelect:
				on = false;
				break;
		}

		bool won = Services.GameController.won;
		if (!won && Services.GameController.gameMode == GameMode.Levels && Services.GameController.levelSaves.ContainsKey(Services.GameController.level))
		{
			won = Services.GameController.levelSaves[Services.GameController.level].won;
		}
		if (Services.GameController.gameMode == GameMode.Endless) won = false;
		if (Services.GameController.inLevelSelect) won = false;
		// On Levels' level 1 the button is hidden unless the level is won or level select is open.
		if (!won && Services.GameController.gameMode == GameMode.Levels && !Services.GameController.inLevelSelect && Services.GameController.level == 1) on = false;

		foreach (LineRenderer line in lines)
		{
			line.startColor = Services.Visuals.LerpColor(line.startColor, won ? Services.Visuals.selectedColor : Services.Visuals.shapeColor);
			line.endColor = line.startColor;
		}

		if (on && Input.GetMouseButtonDown(0))
		{
			// Clicks are ignored while the win transition is between its start and end values.
			if (!(Services.GameController.winnedLerp > 0f && Services.GameController.winnedLerp < 1f))
			{
				Vector3 screenPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if (InBounds(screenPosition))
				{
					Restart();
					Services.Haptics.Play(HapticType.Button);
				}
			}
		}

		var anyOn = false;
		if (on) anyOn = true;
		for (int i = 0; i < lines.Count; i++)
		{
			LineRenderer line = lines[i];

			if (anyOn)
			{
				// Each frame closes 10% of the gap to the target, which gives an exponential ease
				// per frame. Starting from 0, the width reaches about 65% of the target after 10
				// frames.
				line.startWidth += (Services.Visuals.shapeWidth * 2f - line.startWidth) * 0.1f;

				if (won)
				{
					// Each line uses two entries, i * 2 and i * 2 + 1, so xCorners and
					// checkCorners need 2 * lines.Count points.
					line.SetPosition(0, line.GetPosition(0) + ((Vector3) checkCorners[i * 2] - line.GetPosition(0)) * 0.1f);
					line.SetPosition(1, line.GetPosition(1) + ((Vector3) checkCorners[1 + i * 2] - line.GetPosition(1)) * 0.1f);
				}
				else
				{
					line.SetPosition(0, line.GetPosition(0) + ((Vector3) xCorners[i * 2] - line.GetPosition(0)) * 0.1f);
					line.SetPosition(1, line.GetPosition(1) + ((Vector3) xCorners[1 + i * 2] - line.GetPosition(1)) * 0.1f);
				}
			}
			else
			{
				line.startWidth += (0f - line.startWidth) * 0.1f;
			}

			line.endWidth = line.startWidth;
		}
	}

	void Restart()
	{
		Services.GameController.LevelFinished();
	}

	/// <summary>
	/// The hit area is a circle of radius size around the button. The z value is dropped by the
	/// Vector2 conversion.
	/// </summary>
	public bool InBounds(Vector2 checkPos)
	{
		if (Vector2.Distance(checkPos, transform.position) <= size) return true;
		return false;
	}
}

public class PreviousLevelSelectPage : MonoBehaviour
{
	public float size;
	private LineRenderer line;
	Vector2[] corners;
	float width = 1.062f;
	int sides = 3;

	bool hit;
	float lineWidth;
	void Start()
	{
		line = GetComponent<LineRenderer>();
		size = size * Services.GameController.grid.size * 0.43f;
		line.startWidth = size * 0.4f;
		lineWidth = line.startWidth;
		SetUpShape();
		line.endWidth = line.startWidth;

		if (!Services.GameController.grid.landscape)
		{
			transform.position =
					new Vector3((Services.GameController.grid.width * 0.5f - 0.5f) * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0;
		}
		else
		{
			transform.position =
					new Vector3(- 0.8f * Services.GameController.grid.horizontalDistance, -(float) Services.GameController.grid.height * 0.5f * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.5f;
			transform.position += Vector3.left * Services.GameController.grid.horizontalDistance * 0.05f;
		}

		// Turning the triangle by 180 degrees makes its first corner point toward -x, giving a
		// back arrow.
		transform.localEulerAngles = new Vector3(0, 0, 180);
	}

	public void SetUpShape()
	{
		SetUpCorners();
		line.positionCount = sides;
		line.startWidth = width;
		line.endWidth = line.startWidth;
		// A single side has no polygon, so two coincident points keep the renderer drawing a dot.
		if (sides == 1)
		{
			line.positionCount = 2;
			corners = new Vector2[2];
			corners[0] = Vector2.zero;
			corners[1] = Vector2.zero;
		}
		for (var i = 0; i < corners.Length; i++) line.SetPosition(i, Vector2.zero);
	}

	void SetUpCorners()
	{
		line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
		line.endColor = line.startColor;
		corners = new Vector2[sides];
		for (int i = 0; i < sides; i++)
		{
			// Corners sit evenly on a circle of radius size, clockwise from the +x axis, so a
			// triangle uses 0, -120 and -240 degrees. A square is turned a further 45 degrees so
			// its sides line up with the axes.
			float ang = -(360f / sides) * i;
			if (sides == 4) ang -= 360f / sides / 2f;
			float lineAng = Mathf.Deg2Rad * ang;
			corners[i] = new Vector2(size * Mathf.Cos(lineAng), size * Mathf.Sin(lineAng));
		}
	}

	void Update()
	{
		line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
		line.endColor = line.startColor;

		bool on = false;

		if (Services.GameController.inLevelSelect)
		{
			on = false;
			// Going back is offered only when the current level-select page is above the first.
			if (Services.GameController.grid.currentLevelSelect > 0)
			{
				on = true;
			}
		}

		if (on && Input.GetMouseButtonDown(0))
		{
			Vector3 screenPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (InBounds(screenPosition))
			{
				Restart();
				Services.Haptics.Play(HapticType.Button);
			}
		}

		bool anyOn = false;
		if (on) anyOn = true;
		if (anyOn)
		{
			// When shown, the width and points ease back to the start width and the corners. When
			// hidden, they shrink to the centre.
			line.startWidth += (lineWidth - line.startWidth) * 0.1f;
			for (int i = 0; i < corners.Length; i++) line.SetPosition(i, line.GetPosition(i) + ((Vector3) corners[i] - line.GetPosition(i)) * 0.1f);
		}
		else
		{
			line.startWidth += (0 - line.startWidth) * 0.1f;
			for (int i = 0; i < corners.Length; i++) line.SetPosition(i, line.GetPosition(i) + (Vector3.zero - line.GetPosition(i)) * 0.1f);
			if (hit && Vector3.Distance(line.GetPosition(0), Vector3.zero) < 0.1f)
			{
				hit = false;
			}
		}
		line.endWidth = line.startWidth;
	}

	void Restart()
	{
		Services.GameController.LastLevelSelectPage();
	}

	public bool InBounds(Vector2 checkPos)
	{
		if (Vector2.Distance(checkPos, transform.position) <= size) return true;
		return false;
	}
}

public class UndoButton : MonoBehaviour
{
	public float size;
	int sides = 3;
	LineRenderer line;
	Vector2[] corners;
	bool hit;
	float hitTime;

	void Start()
	{
		line = GetComponent<LineRenderer>();
		line.enabled = true;
		size = size * Services.GameController.grid.size / 2f;
		line.startWidth = 0f;
		line.endWidth = line.startWidth;

		corners = new Vector2[sides];
		line.positionCount = sides;
		// The editor-set positions are read before being zeroed, so the button starts collapsed at
		// its centre.
		for (int i = 0; i < line.positionCount; i++)
		{
			corners[i] = line.GetPosition(i);
			line.SetPosition(i, Vector3.zero);
		}
		SetUpShape();

		transform.position =
				new Vector3((Services.GameController.grid.width - Services.GameController.grid.width) * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * Services.GameController.grid.verticalDistance);
		transform.position += Services.GameController.grid.transform.position;
		transform.position -= Vector3.up * Services.GameController.grid.verticalDistance * 0.25f;
	}

	public void SetUpShape()
	{
		SetUpCorners();
		line.positionCount = sides;
		line.startWidth = size * 0.4f;
		line.endWidth = line.startWidth;
		if (sides == 1)
		{
			line.positionCount = 2;
			corners = new Vector2[2];
			corners[0] = Vector2.zero;
			corners[1] = Vector2.zero;
		}
		for (var i = 0; i < corners.Length; i++) line.SetPosition(i, Vector2.zero);
	}

	void SetUpCorners()
	{
		line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
		line.endColor = line.startColor;
		corners = new Vector2[sides];
		for (int i = 0; i < sides; i++)
		{
			var ang = -(360f / sides) * i;
			if (sides == 4) ang -= 360f / sides / 2f;
			var lineAng = Mathf.Deg2Rad * ang;
			corners[i] = new Vector2(size * Mathf.Cos(lineAng), size * Mathf.Sin(lineAng));
		}
	}

	void Update()
	{
		line.startColor = Services.Visuals.LerpColor(line.startColor, hit ? Services.Visuals.selectedColor : Services.Visuals.shapeColor);
		line.endColor = line.startColor;

		// Undo is hidden while clearing or when there are no past moves.
		bool on = Services.GameController.clearing || Services.GameController.pastMoves.Count <= 0 ? false : true;

		// Points ease 10% per frame toward the triangle when shown and toward the centre when
		// hidden, so the button grows out of and collapses into a point.
		for (var i = 0; i < line.positionCount; i++) line.SetPosition(i, line.GetPosition(i) + ((on ? (Vector3) corners[i] : Vector3.zero) - line.GetPosition(i)) * 0.1f);

		line.startWidth += ((on ? size * 0.4f : 0f) - line.startWidth) * 0.1f;

		line.endWidth = line.startWidth;


		if (on && Input.GetMouseButtonDown(0))
		{
			Vector3 screenPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (InBounds(screenPosition))
			{
				Services.Haptics.Play(HapticType.Button);
				Services.GameController.Undo();
				hit = true;
				hitTime = Time.time;
			}
		}
		// After a tap, the button shows the selected colour for a quarter second.
		if (hit && Time.time > hitTime + 0.25f)
		{
			hit = false;
		}
	}

	void Restart()
	{
		Services.GameController.Restart();
	}

	public bool InBounds(Vector2 checkPos)
	{
		if (Vector2.Distance(checkPos, transform.position) <= size) return true;
		return false;
	}
}

public class Connector : MonoBehaviour
{
	public Shape shape;
	public LineRenderer line;
	LineRenderer anchor;
	public List<Vector2> linePositions;
	public List<Hex> hexConnected;
	public List<int> connectedInnerPoints;

	public void SetUp()
	{
		line = GetComponent<LineRenderer>();
		anchor = transform.GetChild(0).GetComponent<LineRenderer>();
		line.startWidth = 0.25f * Services.GameController.grid.size * 0.65f;
		// The line stays zero width until its hex has grown, and then it widens toward the target
		// in Update.
		if (!shape.hex.grown) line.startWidth = 0;
		line.endWidth = line.startWidth;
		anchor.startWidth = line.startWidth * 2;
		anchor.endWidth = anchor.startWidth;
		line.startColor = Services.Visuals.shapeColor;
		line.endColor = line.startColor;
		anchor.startColor = line.startColor;
		anchor.endColor = line.startColor;

		line.material = Services.GameController.lineConnectorMaterial;
		// The material blends "_Original" toward "_New". "_New" is refreshed every frame in
		// Update, so palette changes reach it.
		line.material.SetColor("_Original", line.startColor);
		line.material.SetColor("_New", Services.Visuals.palette.winColor);
	}

	public void Update()
	{
		if (Services.GameController.paused) return;
		line.material.SetColor("_New", Services.Visuals.palette.winColor);

		bool grounded = false;
		if (Services.GameController.hexes.Count > 0 && !Services.GameController.hexes[0].inPlace) grounded = true;
		// While the grid is not yet in place or the menu is shown or moving, the path is snapped
		// with DrawLine, without easing or the checks below, so the line tracks moving hexes
		// exactly.
		if (grounded || Services.GameController.menuOn || Services.GameController.menuMoving)
		{
			DrawLine();
			line.startColor = shape.sides == 1 ? Services.Visuals.connectorColor : Services.Visuals.shapeColor;
			line.endColor = line.startColor;
			line.material.SetColor("_Original", line.startColor);

			line.startWidth = Services.Visuals.connectorWidth * Services.GameController.grid.size * 0.65f;
			line.endWidth = line.startWidth;
			return;
		}
		linePositions.Clear();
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

		var selfConnector = false;
		if (shape.sides == 1) selfConnector = true;

		Color set = selfConnector ? Services.Visuals.connectorColor : Services.Visuals.shapeColor;
		if (shape.selected) set = Services.Visuals.selectedColor;
		line.startColor = Services.Visuals.LerpColor(line.startColor, set);
		line.endColor = line.startColor;
		line.enabled = true;
		anchor.enabled = false;

		// During a clear that is not a play-through, colour still updates but the path is frozen.
		if (Services.GameController.clearing && !Services.GameController.playThrough) return;

		// New points are seeded from the current tail, so a longer path grows out from where the
		// line already ends. Without this, the extra points would start at whatever they held
		// before and the line would jump.
		if (line.positionCount < hexConnected.Count * 2)
		{
			line.positionCount = hexConnected.Count * 2;
			// At four points the line has just gone from empty to its first two-hex path. All
			// points start at the original hex's centre (inner point 6) so the line unfolds from
			// the shape's home hex.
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

		line.positionCount = hexConnected.Count * 2;

		if (shape.sides == 1)
		{
			anchor.enabled = false;
			anchor.SetPosition(0, line.GetPosition(line.positionCount - 1));
			anchor.SetPosition(1, line.GetPosition(line.positionCount - 1) + Vector3.forward);
			anchor.startColor = line.startColor;
			anchor.endColor = line.endColor;
		}

		var width = Services.Visuals.connectorWidth * Services.GameController.grid.size * 0.65f;
		// The width eases toward the target by the same frame-rate-scaled step as the points.
		line.startWidth += (width - line.startWidth) * 0.1f * (Time.deltaTime / 0.016f);
		line.endWidth = line.startWidth;
		anchor.startWidth = line.startWidth * 2;
		anchor.endWidth = anchor.startWidth;

		Vector3 lastHexPosition = Vector3.zero;
		var index = 0;
		// Point layout is one point for the first hex, two for each middle hex and three for the
		// last. For two hexes that is 1 + 3 = 4 and for four hexes 1 + 2 + 2 + 3 = 8, which
		// matches hexConnected.Count * 2.
		for (int i = 0; i < hexConnected.Count; i++)
		{
			var h = hexConnected[i];
			Vector3 position;
			Vector3 neighbor2 = Vector3.zero;
			Vector3 neighborPosition = Vector3.zero;
			if (i == hexConnected.Count - 1)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var dist2 = 1000f;
				var shapeCorner = 0;
				// The line ends at the shape corner nearest the previous path point. Two-sided
				// shapes always use line point 1, and one-sided shapes keep corner 0.
				if (shape.sides > 2)
				{
					for (int h2 = 0; h2 < shape.corners.Length; h2++)
					{
						if (Vector3.Distance(shape.transform.TransformPoint(shape.corners[h2]), lastHexPosition) < dist2)
						{
							dist2 = Vector3.Distance(shape.transform.TransformPoint(shape.corners[h2]), lastHexPosition);
							shapeCorner = h2;
						}
					}
				}
				else if (shape.sides == 2) shapeCorner = 1;
				position = shape.transform.TransformPoint(shape.line.GetPosition(shapeCorner));
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				// Side (inner + 3) % 6 is the opposite side, so this is the neighbour's point on
				// the shared edge. For example, inner 1 pairs with the neighbour's 4, and inner 4
				// pairs with (4 + 3) % 6 = 1.
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
				var center = h.transform.TransformPoint(h.innerPoints[6]);
				var hexPosition = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				// The extra last-hex point starts halfway between the shared edge and the shape
				// corner, which gives the final stretch a bend point.
				neighbor2 = neighborPosition + (position - neighborPosition) * 0.5f;

				var angle = Vector3.Angle(transform.up, position - center);
				var angleHexPosition = Vector3.Angle(transform.up, hexPosition - center);
				// This is true when the shape corner lies 30 degrees or more away from the hex's
				// connection point, as seen from the hex centre.
				var angleCheck = angle + 180 < angleHexPosition + 180 + 30f && angle + 180 > angleHexPosition + 180f - 30f ? false : true;

				var connectorCheck = Vector3.Distance(h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]), shape.transform.position) > 1f ? true : false;
				var neighborCheck = Vector3.Distance(position, neighborPosition) > Vector3.Distance(neighbor2, neighborPosition) ? true : false;
				// A selected shape that sits away from the connection point, beyond the midpoint
				// and off to the side has its bend pulled onto the hex's own connection point. The
				// line then follows the hex edge before heading to the shape.
				if (connectorCheck && neighborCheck && angleCheck && shape.selected) neighbor2 = hexPosition;
				// Easing is scaled by Time.deltaTime / 0.016, which gives a factor of about 1 at
				// 60 fps and about 2 at 30 fps, so the speed holds across frame rates. It runs
				// faster while the menu moves.
				if (hexConnected[0].grown)
				{
					position = line.GetPosition(index + 2) + (position - line.GetPosition(index + 2)) * 0.3f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 2f);
					neighbor2 = (line.GetPosition(index + 1) + (neighbor2 - line.GetPosition(index + 1)) * 0.2f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f));
					neighborPosition = line.GetPosition(index) + (neighborPosition - line.GetPosition(index)) * 0.1f * (Time.deltaTime / 0.016f) *
							   (Services.GameController.menuMoving ? 4f : 1f);
				}
			}
			else if (i != 0)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var inner = connectedInnerPoints[i];
				var neighbor = h.neighbors[inner];
				neighborPosition = neighbor.transform.TransformPoint(neighbor.innerPoints[(inner + 3) % 6]);
				if (hexConnected[0].grown)
				{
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
				line.SetPosition(index, neighbor2);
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

		line.material.SetColor("_Original", line.startColor);
	}

	/// <summary>
	/// This places the same points as Update but sets them directly, with no easing and no change
	/// to the point count, so positionCount must already equal hexConnected.Count * 2.
	/// </summary>
	public void DrawLine()
	{
		Vector3 lastHexPosition = Vector3.zero;
		var index = 0;
		for (int i = 0; i < hexConnected.Count; i++)
		{
			var h = hexConnected[i];
			Vector3 position;
			Vector3 neighbor2 = Vector3.zero;
			Vector3 neighborPosition = Vector3.zero;
			if (i == hexConnected.Count - 1)
			{
				position = h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]);
				var dist2 = 1000f;
				var shapeCorner = 0;
				if (shape.sides > 2)
				{
					for (int h2 = 0; h2 < shape.corners.Length; h2++)
					{
						if (Vector3.Distance(shape.transform.TransformPoint(shape.corners[h2]), lastHexPosition) < dist2)
						{
							dist2 = Vector3.Distance(shape.transform.TransformPoint(shape.corners[h2]), lastHexPosition);
							shapeCorner = h2;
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
				neighbor2 = neighborPosition + (position - neighborPosition) * 0.5f;

				var angle = Vector3.Angle(transform.up, position - center);
				var angleHexPosition = Vector3.Angle(transform.up, hexPosition - center);
				var angleCheck = angle + 180 < angleHexPosition + 180 + 30f && angle + 180 > angleHexPosition + 180f - 30f ? false : true;

				var connectorCheck = Vector3.Distance(h.transform.TransformPoint(h.innerPoints[connectedInnerPoints[i]]), shape.transform.position) > 1f ? true : false;
				var neighborCheck = Vector3.Distance(position, neighborPosition) > Vector3.Distance(neighbor2, neighborPosition) ? true : false;
				if (connectorCheck && neighborCheck && angleCheck && shape.selected) neighbor2 = hexPosition;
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
				line.SetPosition(index, neighbor2);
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
