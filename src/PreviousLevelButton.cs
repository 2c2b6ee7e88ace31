/*
 * Draws a two-line button that eases between an X and a check mark, and calls
 * GameController.LevelFinished when it is visible and clicked. Start turns size into a click
 * radius from the grid and places the button. Each frame, Update decides from the game mode
 * whether the button is shown, works out a won state, animates colour, width and endpoints, and
 * tests clicks against the radius.
 */
using System.Collections.Generic;
using UnityEngine;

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
		// Turns size into a world radius for InBounds: size 1 with grid size 4 gives 2.
		size = size * Services.GameController.grid.size / 2f;
		// Both lines start at zero width so that Update grows them in.
		lines[0].startWidth = 0;
		lineWidth = lines[0].startWidth;
		lines[0].endWidth = lines[0].startWidth;
		lines[1].startWidth = lines[0].startWidth;
		lines[1].endWidth = lines[1].startWidth;

		// Landscape puts the button below the grid's centre column, and portrait puts it left of
		// the grid, half the grid's height down. In both cases y is then forced to -17.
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
					new Vector3(- 0.8f * Services.GameController.grid.horizontalDistance, -Services.GameController.grid.height * 0.5f * Services.GameController.grid.verticalDistance);
			transform.position += Services.GameController.grid.transform.position;
			transform.position += Vector3.up * Services.GameController.grid.verticalDistance * 0.5f;
			transform.position += Vector3.left * Services.GameController.grid.horizontalDistance * 0.05f;
		}

		transform.position = new Vector3(transform.position.x, -17f, transform.position.z);
	}

	void Update()
	{
		// While paused nothing animates and clicks are ignored.
		if (Services.GameController.paused) return;
		bool on = false;
		// Any mode not listed leaves on false.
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
		// won falls back to the saved record for the current level, and is then forced false in
		// Endless and in level select.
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
			// Clicks are ignored while winnedLerp is strictly between 0 and 1.
			if (!(Services.GameController.winnedLerp > 0f && Services.GameController.winnedLerp < 1f))
			{
				Vector3 clickPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				if (InBounds(clickPosition))
				{
					Restart();
					Services.Haptics.Play(HapticType.Button);
				}
			}
		}

		for (int i = 0; i < lines.Count; i++)
		{
			LineRenderer line = lines[i];

			if (on)
			{
				// Each frame closes a tenth of the gap to the target, so 0.9^n of it remains after
				// n frames; growing from 0 toward 0.6, the width reaches about 0.39 after 10
				// frames.
				line.startWidth += (Services.Visuals.shapeWidth * 2f - line.startWidth) * 0.1f;

				if (won)
				{
					// Line i uses corners 2i and 2i+1, so each corner array needs two entries per
					// line.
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
				// A hidden button only shrinks in width; its endpoints stay where they were.
				line.startWidth += (0f - line.startWidth) * 0.1f;
			}

			line.endWidth = line.startWidth;
		}
	}

	void Restart()
	{
		Services.GameController.LevelFinished();
	}

	public bool InBounds(Vector2 checkPos)
	{
		// Distance is measured in x and y only.
		if (Vector2.Distance(checkPos, transform.position) <= size) return true;
		return false;
	}
}
