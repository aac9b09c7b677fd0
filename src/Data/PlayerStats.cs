/*
 * Plain mutable record of one player's match totals; every counter starts at 0 and the class
 * computes nothing itself.
 */
namespace DemoAnalyzer.Data;
/// <summary>
/// One player's totals over the match; Team is the side the player started the match on.
/// </summary>
public class PlayerStats
{
    public string? Name { get; set; }
    /// <summary>
    /// Nullable, so a player whose starting side was never set stays null instead of taking the
    /// enum's first value.
    /// </summary>
    public MatchTeamSide? Team { get; set; }
    public int Rounds { get; set; }
    public int Deaths { get; set; }
    public int PlayerKills { get; set; }
    public int Headshots { get; set; }
    public int Suicides { get; set; }
    public int TeamKills { get; set; }
    public int Assists { get; set; }
    public int FlashAssists { get; set; }
    public int TeamFlashAssists { get; set; }
    public int TradeKills { get; set; }
    public int TradedDeaths { get; set; }
    /// <summary>
    /// Entry kills and deaths are kept per side; add the T and CT values for a player's totals.
    /// </summary>
    public int EntryTKills { get; set; }
    public int EntryTDeaths { get; set; }
    public int EntryCTKills { get; set; }
    public int EntryCTDeaths { get; set; }
    public int KastCounter { get; set; }
    public int MVPs { get; set; }
    public int TotalDamage { get; set; }
    public int TotalTeamDamage { get; set; }
}
