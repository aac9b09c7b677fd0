// Stand-in for the DemoInfo demo parser: a projectile appears or leaves (NewProjectile and ProjectileLeft).
namespace DemoInfo;

public class ProjectileEventArgs : System.EventArgs
{
    public Projectile NewProjectile { get; set; }
}
