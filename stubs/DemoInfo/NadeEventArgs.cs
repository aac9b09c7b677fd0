// Stand-in for the DemoInfo demo parser: a smoke or fire starts or ends.
namespace DemoInfo;

public class NadeEventArgs : System.EventArgs
{
    public EquipmentElement NadeType { get; set; }
    public Vector Position { get; set; }
}
