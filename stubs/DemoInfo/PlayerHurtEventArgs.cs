// Stand-in for the DemoInfo demo parser: a hit; Health is what the player has left.
namespace DemoInfo;

public class PlayerHurtEventArgs : System.EventArgs
{
    public Player Player { get; set; }
    public Player Attacker { get; set; }
    public int Health { get; set; }
    public int HealthDamage { get; set; }
}
