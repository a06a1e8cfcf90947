/// <summary>
/// Six values numbered 0 to 5 in declaration order; CAR is 3.
/// </summary>
public enum ItemType { SPOILER, BUMPER, NEON, CAR, CARPAINT, RIMS }
