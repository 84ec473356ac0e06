/// <summary>
/// Player sides; None is the default, and SeedGame deals only Blue and Red.
/// </summary>
public enum Faction { None, Blue, Red }
