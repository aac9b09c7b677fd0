/*
 * Checks that RankAnalyzer keeps every RankUpdate in order with all its values, and that it stops
 * listening at TearDown.
 */
using DemoAnalyzer.Analyzers;
using Xunit;

namespace DemoAnalyzer.Tests;
public class RankAnalyzerTests
{
    /// <summary>
    /// Two updates for one player; the second has no rank change and is still kept.
    /// </summary>
    private const string Updates = """
        RankUpdate SteamId=7 RankOld=3 RankNew=4 WinCount=12 RankChange=0.5
        RankUpdate SteamId=7 RankOld=4 RankNew=4 WinCount=13 RankChange=0
        """;

    [Fact]
    public void EveryUpdateIsRecordedWithItsValues()
    {
        var updates = DemoRun.Analyze(Updates).Ranks.RankUpdates;

        Assert.Equal(2, updates.Count);
        Assert.Equal((7L, 3, 4, 12, 0.5f), (updates[0].SteamId, updates[0].RankOld, updates[0].RankNew, updates[0].WinCount, updates[0].RankChange));
        Assert.Equal(13, updates[1].WinCount);
    }

    [Fact]
    public void NoUpdateIsRecordedAfterTearDown()
    {
        var parser = DemoRun.Parse(Updates);
        var ranks = new Analyzer(parser).AddAnalyzer(new RankAnalyzer());
        // Setup and TearDown are run by hand before any line plays, so both updates reach no
        // handler.
        ranks.Setup();
        ranks.TearDown();

        parser.ParseToEnd();

        Assert.Empty(ranks.RankUpdates);
    }
}
