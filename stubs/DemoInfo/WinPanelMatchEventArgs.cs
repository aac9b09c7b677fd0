// Stand-in for the DemoInfo demo parser: the match is over.
namespace DemoInfo;

public class WinPanelMatchEventArgs : System.EventArgs
{
}
