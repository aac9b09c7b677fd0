/*
 * Checks that rounds count only from the first MatchStarted, which alone raises the event.
 */
using System.Collections.Generic;
using Xunit;

namespace DemoAnalyzer.Tests;
public class MatchAnalyzerTests
{
    [Fact]
    public void RoundsAreCountedFromTheFirstMatchStart()
    {
        var run = new DemoRun("""
            RoundStart
            RoundOfficiallyEnd
            RoundStart
            RoundOfficiallyEnd
            MatchStarted
            RoundStart
            RoundOfficiallyEnd
            MatchStarted
            RoundStart
            RoundOfficiallyEnd
            """);
        var seen = new List<(bool, int)>();
        int matchStarts = 0;
        run.Analyzer.Parser.RoundStart += (_, _) => seen.Add((run.Match.IsMatchStarted, run.Match.CurrentRound));
        run.Match.MatchStarted += (_, _) => matchStarts++;

        run.Analyzer.Analyze();

        // The two warmup rounds see (false, 0). The first MatchStarted sets 1 and the next
        // RoundOfficiallyEnd sets 2. The repeated MatchStarted changes nothing, and the last end
        // leaves 3.
        Assert.Equal(new[] { (false, 0), (false, 0), (true, 1), (true, 2) }, seen);
        Assert.Equal(3, run.Match.CurrentRound);
        Assert.Equal(1, matchStarts);
    }
}
