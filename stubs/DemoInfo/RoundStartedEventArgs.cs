// Stand-in for the DemoInfo demo parser: a round starts.
namespace DemoInfo;

public class RoundStartedEventArgs : System.EventArgs
{
}
