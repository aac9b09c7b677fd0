// Stand-in for the DemoInfo demo parser: a projectile moves.
namespace DemoInfo;

public class ProjectilePositionChangedEventArgs : System.EventArgs
{
    public Projectile Projectile { get; set; }
}
