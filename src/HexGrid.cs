/*
 * Builds a hex board of child objects sized to the camera view, either from comma-separated level
 * text or, in endless mode, from a seeded random generator. Initialize must run first to set size,
 * spacing and position; MakeGrid then picks a source by game mode and calls LoadLevel or
 * GenerateLevel. Both builders use doubled-width coordinates, even rows at even x and odd rows at
 * odd x. They link each hex to its neighbours through directions, call SetUp, spawn shapes and
 * replay saved moves, with levelSaves key -1 for the endless board.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexGrid : MonoBehaviour
{
    //size of grid
	public bool editMode = false;

	public string currentLevelName;
	public int levelNumber;
	public int width;
	public int height;
	public int smallestShapeToSpawn;
	public int largestShapeToSpawn;
	/// <summary>
	/// Neighbour offsets in doubled-width coordinates: sideways steps change x by 2, diagonal steps
	/// change x and y by 1; entries n and (n+3)%6 are opposite, and the index matches each hex's
	/// neighbors slot.
	/// </summary>
	Vector2Int[] directions = new Vector2Int[]{new Vector2Int(2,0),
												new Vector2Int(1,1),
												new Vector2Int(-1,1),
												new Vector2Int(-2,0),
												new Vector2Int(-1,-1),
												new Vector2Int(1,-1)};

	//Spacing from each hex center
	public float horizontalDistance;
	public float verticalDistance;

	public GameObject hex;
	public float size;
	public float shapePercent;
	int numShapes;

	//List of previously used seeds
	public List<string> previousSeeds = new List<string>();
	public string seed;
	public bool useSameSeedNextTime;
	/// <summary>
	/// GenerateLevel draws a fresh seed only while this is true; LoadGame clears it, while Awaken
	/// and GenerateLevel set it.
	/// </summary>
	[HideInInspector]public bool firstTime;

	public int currentMoveForLoading;
	public bool movesLoaded = true;
	public float lastMoveTime;

	[HideInInspector] public bool landscape;
	[HideInInspector] public Vector3 menuVector;

    public string specialTutorial = "";
    /// <summary>
    /// New hexes sit at their grid spot plus finishDirection*40, doubled when |x| exceeds 1, while
    /// Hex.position keeps the plain spot: down gives (0,-40), right gives (80,0).
    /// </summary>
    public Vector2 finishDirection = Vector2.down;

	public List<TextAsset> levels;

	public List<string> levelNames;
	public TextAsset[] mobileLevels;
	public List<TextAsset> customLevels;
	public Vector2 screenSize;
	public List<TextAsset> levelSelectScreens;

	/// <summary>
	/// One flag per level-select screen; Awaken opens only page 0 and LoadGame opens page q+1 once
	/// level exitLevelperPage[q] is won.
	/// </summary>
	public List<bool> pageUnlocked;
	public List<int> numLevelsPerPage;
	public List<int> exitLevelperPage;
	public List<int> firstLevelPerPage;
	public int currentLevelSelect;

	public TextAsset gameModeSelect;

	public TextAsset levelSelect
	{
		get
		{
			return levelSelectScreens[currentLevelSelect];
		}
	}

	public void Awaken()
	{
		firstTime = true;
		pageUnlocked = new List<bool>();
		foreach(var s in levelSelectScreens)
		{
			pageUnlocked.Add(false);	
		}
		pageUnlocked[0] = true;
	}

	/// <summary>
	/// Fits the grid into the view and places this transform at the first hex centre; sw and sh
	/// equal the view size only when the camera is centred on the origin.
	/// </summary>
	public void Initialize()
	{
		Vector3 viewPoint = Camera.main.ViewportToWorldPoint(Vector3.up);

		float sw = Camera.main.ViewportToWorldPoint(Vector3.right).x * 2;
		float sh = Camera.main.ViewportToWorldPoint(Vector3.up).y * 2;

		screenSize = new Vector2(sw, sh);
		landscape = sw > sh;

		Vector2 gridCorner = Vector2.zero;
		// Starting size makes width hexes span sw exactly, floored to tenths: sw = 10 and width =
		// 5 give 1.1, and since gridCorner.x starts at 0 the loop runs at least once for a
		// positive sw, here to size 1.0, row width 8.66 and margin 0.67, above the 0.5 needed.
		size = (sw / (Mathf.Sqrt(3.0f)  * width) ) ;
		size = Mathf.Floor(size*10)/10;
		while(gridCorner.x < 0.05f * sw)
		{
			size -= 0.1f;
			horizontalDistance = Mathf.Sqrt(3.0f)  * size;
			verticalDistance = 2.0f * size * 0.75f;
			float _width = horizontalDistance * width;
			gridCorner.x = (sw - _width) * 0.5f;
		} 
		float _height = verticalDistance * (height+1);
		gridCorner.y = (sh - _height) * 0.5f;
		
		while(gridCorner.y < 0.05f * sh)
		{
			size -= 0.1f;
			horizontalDistance = Mathf.Sqrt(3.0f)  * size;
			verticalDistance = 2.0f * size * 0.75f;
			_height = verticalDistance * (height);
			gridCorner.y = (sh - _height) * 0.5f;
		} 
		if(landscape)
		{
			size *= 0.95f;
		}
		horizontalDistance = Mathf.Sqrt(3.0f) * size;
		verticalDistance = 2.0f  * size * 0.75f;
		gridCorner.x = (sw - horizontalDistance * width ) * 0.5f;
		// Negated because rows run downward; landscape keeps 30% of the vertical margin, pulling
		// the grid toward the top.
		gridCorner.y *= -1.0f;

		if(landscape)
		{
			gridCorner.y *= 0.3f;
		}
		horizontalDistance = Mathf.Sqrt(3.0f)  * size;
		verticalDistance = 2.0f  * size * 0.75f;

		// From the view's top-left corner, move half a hex right and 0.7 row down so the first hex
		// centre lies inside, then add the margins.
		viewPoint.z = 0;
		viewPoint.x += horizontalDistance * 0.5f;
		viewPoint.y -= verticalDistance * 0.7f;

		viewPoint += (Vector3)gridCorner;
		transform.position = viewPoint;
		horizontalDistance = Mathf.Sqrt(3.0f) * size;
		verticalDistance = 2.0f *  size  * 0.75f;
		menuVector = new Vector3(0,-screenSize.y*.85f);
	}

	/// <summary>
	/// Plays the opening sound and builds the board for the game mode; in Levels mode level select
	/// overrides both sources, and a specialTutorial naming no custom level leaves moves empty, so
	/// LoadLevel builds nothing.
	/// </summary>
	public void MakeGrid()
	{
		Services.AudioManager.PlayOpen();
		string moves = ""; 
		switch(Services.GameController.gameMode)
		{
			
			case GameMode.GameModeSelect:
				LoadLevel(gameModeSelect.text);
				break;
			case GameMode.Levels:
                if (specialTutorial == "")
                {
                    moves = levels[Services.GameController.level].text;
                }
				else
				{
                    foreach (var cl in customLevels)
                    {
                        if (cl.name == specialTutorial)
                        {
                            moves = cl.text;
                            break;
                        }
                    }
				}
                if (Services.GameController.inLevelSelect)
                    moves = levelSelect.text;
                LoadLevel(moves);
				break;
			

			case GameMode.LevelEditor:
				LoadLevel(levelToEdit.text);
			break;

			case GameMode.Endless:
				GenerateLevel();
			break;
		}
	}

	public void GenerateLevel()
	{
		Vector2 clampedFinish = finishDirection*40;
		if(Mathf.Abs(clampedFinish.x) > 1) clampedFinish*=2;
		
		float fullWidth = Mathf.Sqrt(3.0f) * size;
		float fullHeight = 2.0f * size * 0.75f;
		Hex[,] hexes = new Hex[width*2,height];

		// Even rows get width hexes at even x; odd rows, in the next loop, get one fewer at odd x,
		// shifted half a hex: width 3 gives x = 0, 2, 4 and x = 1, 3.
		for (int x = 0; x < width*2; x+=2)
		{
			for (int y = 0; y < height; y+=2)
			{
				Vector2 worldPosition = new Vector2(x/2 * fullWidth, -y * fullHeight);

				GameObject hexInstance = Instantiate(hex, Vector2.zero, Quaternion.identity, transform);
				hexInstance.transform.localPosition = worldPosition + clampedFinish;
				Hex hexObject = hexInstance.GetComponent<Hex>();
				hexObject.position = worldPosition;
				hexObject.size = size;
				hexObject.pos = new Vector2Int(x,y);

				hexes[x, y] = hexObject;

				hexObject.name = "Hex: "+x+","+y;

				hexObject.edgeTypes = new Edge[6];
			}
		}

		for (int x = 1; x < width*2-1; x+=2)
		{
			for (int y = 1; y < height; y+=2)
			{
				Vector2 worldPosition = new Vector2((x-1)/2 * fullWidth + fullWidth/2, -y * fullHeight);

				GameObject hexInstance = Instantiate(hex, Vector2.zero, Quaternion.identity, transform);
				hexInstance.transform.localPosition = worldPosition + clampedFinish;
				Hex hexObject = hexInstance.GetComponent<Hex>();
				hexObject.position = worldPosition;
				hexObject.size = size;
				hexObject.pos = new Vector2Int(x,y);

				hexes[x, y] = hexObject;

				hexObject.name = "Hex: "+x+","+y;

				hexObject.edgeTypes = new Edge[6];
			}
		}


		//Neighbors
		for (int x = 0; x < width*2; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if(hexes[x,y] != null)
				{
					hexes[x,y].neighbors = new Hex[6];
					for (int n = 0; n < 6; n++)
					{
						// Offsets outside the array leave the neighbour null; SetUp runs once this
						// hex's own neighbours are filled.
						Vector2Int neighborCoord = hexes[x, y].pos + directions[n];
						if (neighborCoord.x >= 0 && neighborCoord.y >= 0 && neighborCoord.x < width*2 && neighborCoord.y < height)
						{
							hexes[x,y].neighbors[n] = hexes[neighborCoord.x,neighborCoord.y];
						}
					}

					hexes[x,y].SetUp();
				}
			}
		}
		numShapes = Mathf.RoundToInt(shapePercent * (width*height));
		numShapes = Mathf.Clamp(numShapes, 1,Services.GameController.hexes.Count);
		if(!Services.GameController.levelSaves.ContainsKey(-1))
		{
            // Draws 1 to 5 lowercase letters, redrawing until the seed is not in previousSeeds; it
            // is then added there.
            if(firstTime&& !useSameSeedNextTime)
            {
                do
                {
                    UnityEngine.Random.InitState(System.Environment.TickCount);
                    var letterCount = UnityEngine.Random.Range(1, 6);
                    seed = "";

                    for(int i = 0; i < letterCount; i++)
                    {

                        seed += ((char)(Random.Range(97,123))).ToString();
                    }
                }while(previousSeeds.Contains(seed));
            }
            if(!previousSeeds.Contains(seed))
            {
                previousSeeds.Add(seed);
            }
        }

        int s = 0;
        // A numeric seed is used as is; other text sums each character code times its position
        // plus one, so "ab" gives 97*1 + 98*2 = 293.
        if(!int.TryParse(seed, out s))
        {
            for(int i = 0; i < seed.Length;i++)
            {
                s+= seed[i]*(i+1);
            }
        }
        UnityEngine.Random.InitState(s);
		// Budget is (5 + rank/4) points per hex with rank clamped to 0..20: rank 8 on 30 hexes
		// gives 7 * 30 = 210.
		float pl = Mathf.Clamp(Services.Visuals.rank, 0,20);
		int budget = (int)((5f+(pl*0.5f*0.5f))*Services.GameController.hexes.Count);
		int count = 0;
        //Create the number of shapes
		while(budget>0)
		{
			count++;
			if(count > 20)break;
			var cost = 0;
			Hex h = Services.GameController.hexes[UnityEngine.Random.Range(0,Services.GameController.hexes.Count)];
			// Only hexes whose slot 6 is below -1, as Move.Do requires of a target slot, take a
			// shape; other picks spend no budget.
			if(h.filled[6] < -1)
			{
                int lowest = 2;
                int highest = 5 + 2;
                // Sides run 2 to 7, the int Range excluding its top; cost is twice the sides plus
                // twice (sides - 2) per neighbour already holding a spawn shape.
                int side = Random.Range(lowest, highest + 1);

                
                cost += side*2;

				foreach(Hex n in h.neighbors)
				{
					if(n != null)
					{
						if(n.spawnShape != null)
						{
							cost += (n.spawnShape.sides-2)*2;
						}
					}
				}

				// Over 20, a shape above 3 sides loses one, cutting cost by 2: side 7 beside spawn
				// shapes of 5 and 3 sides costs 14 + 6 + 2 = 22, drops to 6 sides and 20, and is
				// placed.
				if(cost > 20)
				{
					if(side > 3)
					{
						cost -= side*2;
						side -= 1;
						cost += side*2;
					}
				}
				if(cost <= 20)
				{
					h.MakeShape(side, Random.value < .5f ? ShapeType.Mirror : ShapeType.Normal);
					count = 0;
					numShapes += 1;
					budget -= cost;
				}
                else
                {
                    budget -= 1;
                }
			}
		}

        firstTime = true;
        if (Services.GameController.levelSaves.ContainsKey(-1))
		{
			LevelData data = Services.GameController.levelSaves[-1];
			// Replays the saved endless moves up to the first one toMove cannot rebuild.
			for(int i = 0; i < data.moves.Count; i++)
			{
				Move move = data.moves[i].toMove();
				if(move == null) break;
				Services.GameController.pastMoves.Add(move);
                move.Do();
			}
		}
		else
		{
			// With no save, an empty record under -1 is stored, so later calls keep this seed and
			// SaveGame has a list to fill.
			LevelData levelData = new LevelData();
			levelData.level = -1;
			Services.GameController.levelSaves.Add(levelData.level, levelData);
		}
	}


	public TextAsset levelToEdit;
	public TextAsset levelOrganizerCSV;
	/// <summary>
	/// Makes the level depending on the input string. Its a bit odd.
	/// </summary>
	/// <param name="level">Level.</param>
	public void LoadLevel(string level)
	{
		float fullWidth = Mathf.Sqrt(3.0f) * size;
		float fullHeight = 2.0f * size * 0.75f;
		Hex[,] hexes = new Hex[width*2,height];
		List<Vector3Int> shapesToSpawn = new List<Vector3Int>();

		// Each line is a row and each comma-separated cell a column: a number spawns a shape with
		// that many sides, 0 is a plain hex, _ a gap, and a -digits suffix walls those edges, so
		// 3-14 is a 3-sided shape walled on edges 1 and 4. Blank lines still use up a row, and
		// more than width cells or height lines overflow hexes.
		string[] lineData = level.Split(new char[]{'\n'});
		//Go down the row
		for(int i = 0; i < lineData.Length; i++)
		{
			string[] row;
			
			//If not an empty line
			if(lineData[i].Trim() != "")
			{
				//split elements in row
				row = lineData[i].Split(new char[]{','});


				//go across columsn
				for(int j = 0; j < row.Length; j++)
				{
					// Column j maps to x = 2j, plus 1 on odd rows: row 1, column 2 becomes (5,1).
					Vector2Int pos = new Vector2Int(j*2,i);
					if(pos.y % 2 == 1) pos.x += 1;

					//Parse data
					string cell = "", plugs = "";
					if(row[j].Contains("-"))
					{
						string[] half = row[j].Trim().Split(new char[]{'-'});
						cell = half[0];
						plugs = half[1];
					}
					else
					{
						cell = row[j];
					}

					Vector2 clampedFinish = finishDirection*40;
					if(Mathf.Abs(clampedFinish.x) > 1) clampedFinish*=2;
					
					// In level select every integer cell, 0 included, spawns a 1-sided shape and
					// also sets the hex number, so there every non-gap cell must parse as an
					// integer.
					if(cell.Trim() != "0" || Services.GameController.inLevelSelect)
					{
						int value;
						if(cell.Trim() != "_" && int.TryParse(cell, out value))
						{
							if(Services.GameController.inLevelSelect) value = 1;
							shapesToSpawn.Add(new Vector3Int(pos.x, pos.y, value));
						}
					}
					
					// Outside edit mode a gap gets no hex, leaving null neighbours; edit mode
					// builds it and marks it inactive.
					if((!editMode) && cell.Trim() == "_") continue;

					Vector2 worldPosition = Vector2.zero;

					GameObject hexInstance = Instantiate(hex, Vector2.zero, Quaternion.identity, transform);
					
					
					if(pos.y % 2 == 0)
					{
						worldPosition = new Vector2(j * fullWidth, -i * fullHeight);
					}
					else
					{
						worldPosition = new Vector2(j * fullWidth + fullWidth / 2.0f, -i * fullHeight);
					}
					hexInstance.transform.localPosition = worldPosition + clampedFinish;
					Hex hexObject = hexInstance.GetComponent<Hex>();
					hexObject.edgeTypes = new Edge[6];
					hexObject.position = worldPosition;
					hexObject.size = size;
					hexObject.pos = new Vector2Int(pos.x,pos.y);

					hexes[pos.x, pos.y] = hexObject;

					hexObject.name = "Hex: "+j+","+i;

					hexObject.number = -1;
					if(Services.GameController.inLevelSelect)
					{
						if(cell.Trim() != "_")
						{
							hexObject.number = int.Parse(cell);
						}
					}
					//Change edge data
					if(plugs != "")
					{
						for(int q = 0; q < plugs.Length; q++)
						{
							// Digits index a six-slot edge array, so a digit above 5 throws.
							int index = int.Parse(plugs.Substring(q,1));
							hexObject.edgeTypes[index] = Edge.Wall;
						}
					}

					if(cell.Trim() == "_")
					{
						hexObject.inactive = true;
					}
					else
					{
						hexObject.inactive = false;
					}
				}
			}
		}

		//Neighbors
		for (int x = 0; x < width*2; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if(hexes[x,y] != null)
				{
					hexes[x,y].neighbors = new Hex[6];
					for (int n = 0; n < 6; n++)
					{
						Vector2Int neighborCoord = hexes[x, y].pos + directions[n];
						if (neighborCoord.x >= 0 && neighborCoord.y >= 0 && neighborCoord.x < width*2 && neighborCoord.y < height)
						{
							hexes[x,y].neighbors[n] = hexes[neighborCoord.x,neighborCoord.y];
						}
					}

					hexes[x,y].SetUp();
				}
			}
		}

		//Spawn pieces to add in
		for(int i = 0; i < shapesToSpawn.Count; i++)
		{
			Vector3Int whichHex = shapesToSpawn[i];
			hexes[whichHex.x, whichHex.y].MakeShape(whichHex.z, ShapeType.Normal);
		}

		movesLoaded = true;
		currentMoveForLoading = 0;
		lastMoveTime = Time.time+0.05f;
		
		//On level selct return 
		if(Services.GameController.gameMode == GameMode.GameModeSelect) return;
		
		//Load previous record
		if(Services.GameController.gameMode == GameMode.Levels && !Services.GameController.inLevelSelect)
		{
			if(Services.GameController.levelSaves.ContainsKey(Services.GameController.level))
			{
				bool badMove = false;
				LevelData data = Services.GameController.levelSaves[Services.GameController.level];
				Debug.Log("Level has MOVES: "+data.moves.Count);
				for(int i = 0; i < data.moves.Count; i++)
				{
					Move move = data.moves[i].toMove();

					if(move == null)
					{
						badMove = true;
						break;
					}

					if(!move.Do())
					{
						badMove = true;
						break;
					}
					Services.GameController.pastMoves.Add(move);
				}
				if(badMove)
				{
					Services.GameController.levelSaves[Services.GameController.level].won = false;
					Services.GameController.levelSaves[Services.GameController.level].moves.Clear();
					for(int i = Services.GameController.pastMoves.Count-1; i >= 0; i--)
					{
						Services.GameController.pastMoves[i].Undo();
						Services.GameController.pastMoves.RemoveAt(i);
					}
				}
				else
				{
					// After a good replay every shape connector gets ten Update calls in this
					// frame while hexes[0].inPlace is held true.
					Services.GameController.hexes[0].inPlace = true;
					for(int x = 0; x < 10; x++)
					{
						foreach(Shape s in Services.GameController.shapes)
						{
							if(s.hasConnector)
							{
								s.connector.Update();
							}
						}
					}
					Services.GameController.hexes[0].inPlace = false;
				}
			}
		}
	}
}
