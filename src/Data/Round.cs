/*
 * Why one round ended, as a DemoInfo RoundEndReason value.
 */
using DemoInfo;

namespace DemoAnalyzer.Data;
public class Round
{
    public RoundEndReason Reason { get; set; }
}
