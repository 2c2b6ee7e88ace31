/*
 * Saves and restores game progress as one JSON file, save.json under
 * Application.persistentDataPath, using JsonUtility on the serializable Save, LevelData and
 * MoveData classes. SaveGame gathers values from Services and turns pastMoves into MoveData;
 * LoadGame copies them back, rebuilds levelSaves, reopens pages and ends by calling MakeGrid, so
 * the grid and Services must already be set up.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;

public static class SaveSystem
{
	public static int versionNumber = 3;
	public static void SaveGame() {
        Save data = new Save();
        data.versionNumber = versionNumber;
        data.score = Services.GameController.score;
        data.rank = Services.Visuals.rank;
        data.level = Services.GameController.level;
        data.previousSeeds = Services.GameController.grid.previousSeeds;
		data.state = Services.GameController.won ? State.Won : State.Normal;
        data.levelDatas = new List<LevelData>();
		data.moves = new List<MoveData>();
		data.palettesUnlocked = Services.Visuals.palettesUnlocked;
        data.mostRecentLevel = Services.GameController.mostRecentLevel;
        data.timePlayed = Services.GameController.timePlayed;
        data.timesMoved = Services.GameController.timesMoved;
        data.errorsMade = Services.GameController.errorsMade;
		if(Services.GameController.gameMode == GameMode.Endless)
		{
			// In endless mode levelSaves[-1], created by GenerateLevel, is emptied and refilled so
			// it matches pastMoves exactly; GenerateLevel replays it on the next load.
			Services.GameController.levelSaves[-1].moves.Clear();
		}
		for(int i = 0; i < Services.GameController.pastMoves.Count; i++)
		{
			data.moves.Add(new MoveData(Services.GameController.pastMoves[i]));
			if(Services.GameController.gameMode == GameMode.Endless)
			{
				Services.GameController.levelSaves[-1].moves.Add(new MoveData(Services.GameController.pastMoves[i]));
			}
		}
		foreach(int key in Services.GameController.levelSaves.Keys)
		{
			// JsonUtility cannot serialize a Dictionary, so level records are saved as a list and
			// rebuilt by key on load.
			data.levelDatas.Add(Services.GameController.levelSaves[key]);    
		}
		data.whichPalette = Services.Visuals.which;
        data.seed = Services.GameController.grid.seed;
        data.specialTutorial = Services.GameController.grid.specialTutorial;

		string json = JsonUtility.ToJson(data);
		string path = Application.persistentDataPath + "/save.json";

		//if the file doesn't exist yet
		if(!File.Exists(path))
		{
			File.WriteAllText(path, json);
		}
		//If the file does exist
		else
		{
			//rewrite/override it's contents with the new json file
			StreamWriter writer = new StreamWriter(path, false);              
			// The writer overwrites rather than appends; the newline WriteLine adds is removed by
			// Trim on load.
			writer.WriteLine(json);                                   
			writer.Close(); 
		}
	}

	public static bool LoadGame() {
		//Grab the file
		string path = Application.persistentDataPath + "/save.json";
		// With no file, LoadGame returns false and changes nothing.
		if(File.Exists(path))
		{
			//then load the data from it
			StreamReader reader = new StreamReader(path);
			string t = reader.ReadToEnd().Trim();
			reader.Close();
			Save data = JsonUtility.FromJson<Save>(t);
            Debug.Log(t);
			Services.GameController.score = data.score;
			Services.Visuals.rank = data.rank;
			Services.Visuals.palettesUnlocked = data.palettesUnlocked;
			Services.GameController.mostRecentLevel = data.mostRecentLevel;
			Services.Visuals.which = data.whichPalette;
			Services.GameController.level = data.level;
            Services.GameController.grid.previousSeeds = data.previousSeeds;
            Services.GameController.grid.specialTutorial = data.specialTutorial;
            Services.GameController.timePlayed = data.timePlayed;
            Services.GameController.timesMoved = data.timesMoved;
            Services.GameController.errorsMade = data.errorsMade;
			Services.GameController.levelSaves = new Dictionary<int, LevelData>();
			foreach(LevelData recalled in data.levelDatas)
			{
				// Keyed by each record's level, so two records with the same level make Add throw.
				Services.GameController.levelSaves.Add(recalled.level, recalled);
                if(recalled.won)
                {
                    // q stops one short of firstLevelPerPage.Count, so the last page never unlocks
                    // a successor; pageUnlocked must already be built by Awaken.
                    for(int q = 0; q < Services.GameController.grid.firstLevelPerPage.Count-1;q++)
                    {
                        if(recalled.level == Services.GameController.grid.exitLevelperPage[q])
                        {
                            Services.GameController.grid.pageUnlocked[q+1] = true;
                        }
                    }
                }
			}
			Services.GameController.pastMoves = new List<Move>();
            Services.GameController.grid.seed = data.seed;
            // Keeps GenerateLevel from drawing a new seed, so the endless board is rebuilt from
            // the loaded one.
            Services.GameController.grid.firstTime = false;
            Services.GameController.grid.MakeGrid();
			return true;
		}
		return false;
	}
}

[System.Serializable]
public class Save
{
    public int versionNumber;
	public int score;
	public int rank;
	public int level, whichPalette;
	public List<bool> palettesUnlocked;
    public List<string> previousSeeds;
    public string specialTutorial;
	public State state;
    public string seed;
    public List<LevelData> levelDatas;
	public List<MoveData> moves;
	public int mostRecentLevel;
    public float timePlayed;
    public int timesMoved;
    public int errorsMade;
}

/// <summary>
/// Progress for one level, stored in levelSaves under its level number, -1 for endless; the
/// constructor gives every new record an empty moves list.
/// </summary>
[System.Serializable]
public class LevelData
{
	public int level;
	public bool won;
	public List<MoveData> moves;
	public LevelData()
	{
		moves = new List<MoveData>();
	}
}
