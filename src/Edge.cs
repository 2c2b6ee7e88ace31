/// <summary>
/// Kinds of grid edge, stored as a byte: ordinary, wall or hole.
/// </summary>
public enum Edge : byte {Normal, Wall, Hole}
