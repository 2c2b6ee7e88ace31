/// <summary>
/// Shape variants stored as a byte: normal, wavy or mirror.
/// </summary>
public enum ShapeType : byte {Normal, Wavy, Mirror}
