using System;
using DemoInfo;

namespace DemoAnalyzer.Analyzers;
/// <summary>
/// Follows the match start and the round number. Before the start, in warmup and the knife round,
/// CurrentRound is 0; the start makes it 1 and each RoundOfficiallyEnd after it moves it on by one,
/// before the next RoundStart.
/// </summary>
public class MatchAnalyzer : GenericDemoAnalyzer
{
    public bool IsMatchStarted { get; private set; }
    public int CurrentRound { get; private set; }

    /// <summary>
    /// Raised once, at the first MatchStarted of the parser.
    /// </summary>
    public event EventHandler<MatchStartedEventArgs>? MatchStarted;

    public override void Setup()
    {
        Parser.MatchStarted += Parser_MatchStarted;
        Parser.RoundOfficiallyEnd += Parser_RoundOfficiallyEnd;
    }

    public override void TearDown()
    {
        Parser.MatchStarted -= Parser_MatchStarted;
        Parser.RoundOfficiallyEnd -= Parser_RoundOfficiallyEnd;
    }

    private void Parser_MatchStarted(object? sender, MatchStartedEventArgs e)
    {
        if (IsMatchStarted)
            return;

        IsMatchStarted = true;
        CurrentRound = 1;
        MatchStarted?.Invoke(this, e);
    }

    private void Parser_RoundOfficiallyEnd(object? sender, RoundOfficiallyEndedEventArgs e)
    {
        if (IsMatchStarted)
            CurrentRound++;
    }
}
