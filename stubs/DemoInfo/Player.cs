// Stand-in for the DemoInfo demo parser: a player, as the input's player lines set it; alive while Hp is above 0.
namespace DemoInfo;

public class Player
{
    public long SteamId { get; set; }
    public string Name { get; set; }
    public Team Team { get; set; }
    public int Hp { get; set; } = 100;
    public bool IsAlive => Hp > 0;
    public Vector Position { get; set; } = new();
    public float ViewDirectionX { get; set; }
    public float ViewDirectionY { get; set; }
}
