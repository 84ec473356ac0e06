/// <summary>
/// Maps role IDs to setup actions applied to a player. Lying roles add their tag and set an
/// apparent faction opposite to their name, so faction checks report the other side. Both Loyal
/// roles share one delegate that adds the Loyal tag, which makes SetFaction refuse later changes.
/// Fake roles only add their tag.
/// </summary>
public class Roles
{
    public delegate void RoleDelegate(Player player);

    private static RoleDelegate loyal = delegate(Player player)
    {
        player.AddStatusEffect("Loyal");
    };

    public static System.Collections.Generic.Dictionary<string, RoleDelegate> roleBehaviors =
        new System.Collections.Generic.Dictionary<string, RoleDelegate>()
    {
        { 
            "LyingRed", delegate(Player player)
            {
                player.AddStatusEffect("LyingRed");
                player.SetApparentFaction(Faction.Blue);
            }
        },
        { 
            "LyingBlue", delegate(Player player)
            {
                player.AddStatusEffect("LyingBlue");
                player.SetApparentFaction(Faction.Red);
            }
        },
        { 
            "LoyalBlue", loyal
        },
        { 
            "LoyalRed", loyal
        },
        { 
            "FakeBlue", delegate(Player player)
            {
                player.AddStatusEffect("FakeBlue");
            }
        },
        { 
            "FakeRed", delegate(Player player)
            {
                player.AddStatusEffect("FakeRed");
            }
        }
    };
}
