// Stand-in for the DemoInfo demo parser: a point in the map.
namespace DemoInfo;

public class Vector
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
}
