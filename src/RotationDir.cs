/// <summary>
/// Rotation choices with explicit values 1, 2 and 4.
/// </summary>
public enum RotationDir { Left = 1, Right = 2, Turn = 4 }
