// Stand-in for the DemoInfo demo parser: a round is over, before the next one starts.
namespace DemoInfo;

public class RoundOfficiallyEndedEventArgs : System.EventArgs
{
}
