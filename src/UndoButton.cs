/*
 * Draws a triangle that appears while the game has past moves and is not clearing. A click inside
 * its radius plays a button haptic and calls GameController.Undo. After a click the colour eases
 * toward the selected colour for 0.25 seconds, then back toward the shape colour.
 */
using UnityEngine;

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
		// Radius for clicks and corners: size 1 with grid size 4 gives 2.
		size = size * Services.GameController.grid.size / 2f;
		line.startWidth = 0f;
		line.endWidth = line.startWidth;

		corners = new Vector2[sides];
		line.positionCount = sides;
		// Copies the points set when the scene was built; SetUpShape then replaces corners with a
		// computed triangle and collapses the line to the origin.
		for (int i = 0; i < line.positionCount; i++)
		{
			corners[i] = line.GetPosition(i);
			line.SetPosition(i, Vector3.zero);
		}
		SetUpShape();

		// The x offset comes to zero, so the button sits at the grid's x, height rows plus a
		// quarter row below the grid.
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

		// Shown only with at least one past move and while not clearing.
		bool on = !(Services.GameController.clearing || Services.GameController.pastMoves.Count <= 0);

		// Points and width each close a tenth of their gap per frame: toward the corners and size
		// × 0.4 when shown, toward zero when hidden.
		for (var i = 0; i < line.positionCount; i++) line.SetPosition(i, line.GetPosition(i) + ((on ? (Vector3) corners[i] : Vector3.zero) - line.GetPosition(i)) * 0.1f);

		line.startWidth += ((on ? size * 0.4f : 0f) - line.startWidth) * 0.1f;

		line.endWidth = line.startWidth;


		if (on && Input.GetMouseButtonDown(0))
		{
			Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (InBounds(clickPosition))
			{
				Services.Haptics.Play(HapticType.Button);
				Services.GameController.Undo();
				hit = true;
				hitTime = Time.time;
			}
		}
		// hit stays set until 0.25 seconds after the click.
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
