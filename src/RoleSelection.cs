/// <summary>
/// Lists the three role selection modes, Off, Balanced and Custom, whose underlying values are 0, 1
/// and 2.
/// </summary>
public enum RoleSelection { Off, Balanced, Custom }
