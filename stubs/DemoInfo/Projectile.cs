// Stand-in for the DemoInfo demo parser: a thrown grenade, as the input's projectile lines set it.
namespace DemoInfo;

public class Projectile
{
    public int EntityId { get; set; }
    public int ModelIndex { get; set; }
    public string ServerClassName { get; set; }
    public Vector Position { get; set; } = new();
}
