/*
 * Carries one enemy, team or self kill, with its headshot, trade, entry and assist flags, once
 * StatsAnalyzer has classified it.
 */
using DemoInfo;
using System;

namespace DemoAnalyzer.Analyzers;
public class PlayerKilledStatsEventArgs : EventArgs
{
    public Player Killer { get; set; }
    public Player Victim { get; set; }
    public bool IsHeadshot { get; set; }
    public bool IsTradeKill { get; set; }
    public float KillTime { get; set; }
    public bool IsSuicide { get; set; }
    /// <summary>
    /// These four flags are nullable and are copied unchanged from the parser's kill event.
    /// </summary>
    public bool? IsAttackerBlind { get; set; }
    public bool? IsNoScope { get; set; }
    public bool? IsThroughSmoke { get; set; }
    public bool? IsFlashAssist { get; set; }
    public bool IsTeamKill { get; set; }
    public bool IsEntryKill { get; set; }
    public Player Assister { get; set; }
}
