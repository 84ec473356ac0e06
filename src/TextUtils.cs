public static class TextUtils
{
    public static string Capitalize(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        return char.ToUpper(name[0]) + name.Substring(1);
    }

    /// <summary>
    /// Fills {player}, {target} and {target2} with the names of the active and target players; a
    /// token whose player is not set stays as written.
    /// </summary>
    public static string ReplacePlaceholders(string text, bool replacePlayers = true)
    {
        if (!replacePlayers)
            return text;

        text = ReplacePlayer(text, "{player}", GameManager.Singleton.activePlayer);
        text = ReplacePlayer(text, "{target}", GameManager.Singleton.targetPlayer);
        return ReplacePlayer(text, "{target2}", GameManager.Singleton.targetPlayer2);
    }

    private static string ReplacePlayer(string text, string token, Player player)
    {
        return player == null ? text : text.Replace(token, player.playerName);
    }
}
