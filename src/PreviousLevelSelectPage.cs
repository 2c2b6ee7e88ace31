/*
 * Draws a triangle that shows only while level select is open past its first page; a click inside
 * its radius calls GameController.LastLevelSelectPage. Start builds the corners, collapses the
 * line to its centre, then places and rotates the button. Each frame, Update eases colour, width
 * and corners toward the shown or hidden state.
 */
using UnityEngine;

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
		// World radius for clicks and corners: size 1 with grid size 4 gives 1.72.
		size = size * Services.GameController.grid.size * 0.43f;
		line.startWidth = size * 0.4f;
		// lineWidth keeps size × 0.4 as the width Update eases toward, while SetUpShape sets the
		// current width from the width field.
		lineWidth = line.startWidth;
		SetUpShape();
		line.endWidth = line.startWidth;

		// Uses the same two placement formulas as PreviousLevelButton, but with the landscape
		// cases swapped.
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
					new Vector3(- 0.8f * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * 0.5f * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.5f;
			transform.position += Vector3.left * Services.GameController.grid.horizontalDistance * 0.05f;
		}

		// Corner 0 lies on +x, so a 180-degree turn points the triangle left.
		transform.localEulerAngles = new Vector3(0, 0, 180);
	}

	public void SetUpShape()
	{
		SetUpCorners();
		line.positionCount = sides;
		line.startWidth = width;
		line.endWidth = line.startWidth;
		// A one-sided shape becomes a two-point line at the origin.
		if (sides == 1)
		{
			line.positionCount = 2;
			corners = new Vector2[2];
			corners[0] = Vector2.zero;
			corners[1] = Vector2.zero;
		}
		// All points start at the origin, and Update then moves them out to the corners.
		for (var i = 0; i < corners.Length; i++) line.SetPosition(i, Vector2.zero);
	}

	void SetUpCorners()
	{
		line.startColor = Services.Visuals.LerpColor(line.startColor, Services.Visuals.shapeColor);
		line.endColor = line.startColor;
		corners = new Vector2[sides];
		for (int i = 0; i < sides; i++)
		{
			// Angles step clockwise from 0: three sides give 0, -120 and -240 degrees. Four sides
			// are turned a further -45 degrees so the square sits flat.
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

		// Shown only in level select, and only past page 0.
		if (Services.GameController.inLevelSelect)
		{
			on = false;
			if (Services.GameController.grid.currentLevelSelect > 0)
			{
				on = true;
			}
		}

		if (on && Input.GetMouseButtonDown(0))
		{
			Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			if (InBounds(clickPosition))
			{
				Restart();
				Services.Haptics.Play(HapticType.Button);
			}
		}

		if (on)
		{
			line.startWidth += (lineWidth - line.startWidth) * 0.1f;
			for (int i = 0; i < corners.Length; i++) line.SetPosition(i, line.GetPosition(i) + ((Vector3) corners[i] - line.GetPosition(i)) * 0.1f);
		}
		else
		{
			line.startWidth += (0 - line.startWidth) * 0.1f;
			// While hidden, the corners ease back to the centre along with the width.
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
