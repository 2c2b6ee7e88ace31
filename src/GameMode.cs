/// <summary>
/// Game modes stored as a byte, from the mode-select screen through the tutorial.
/// </summary>
public enum GameMode : byte {GameModeSelect, Levels, Endless, LevelEditor, ChroMoji, Freeplay, Tutorial}
