/// <summary>
/// Three values numbered 0 to 2 in declaration order, DURABILITY first.
/// </summary>
public enum CarStat { DURABILITY, STEARING, SPEED }
