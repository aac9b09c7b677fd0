// Stand-in for the DemoInfo demo parser: the last round of a half starts.
namespace DemoInfo;

public class LastRoundHalfEventArgs : System.EventArgs
{
}
