/*
 * Builds per-player and per-team match statistics from demo parser events: kills, deaths, assists,
 * damage, MVPs, trades, entry kills, KAST and the round score. Setup subscribes the handlers and
 * TearDown removes them, then compares the counted scores with the parser's own. Kills, damage and
 * MVPs are ignored until MatchAnalyzer reports that the match has started. A round won before then
 * is kept as the knife round winner and matched to a team name once the match starts. Per-round
 * state (KAST flags, trade candidates, the entry kill flag) is reset when a round ends, and
 * Switched decides whether CounterTerrorist maps to TeamA or TeamB.
 */
using DemoAnalyzer.Data;
using DemoInfo;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DemoAnalyzer.Analyzers;
public class StatsAnalyzer : GenericDemoAnalyzer
{
    /// <summary>
    /// Trade window in the units of Parser.CurrentTime, tested with a strict less-than: a kill at
    /// 10.0 avenged at 14.9 is a trade, but at 15.0 it is not. The field is static, so every
    /// instance shares it.
    /// </summary>
    public static float TradeTime = 5f;
    public int Rounds { get; private set; }
    /// <summary>
    /// When true, CounterTerrorist maps to TeamB and Terrorist to TeamA, in scoring, GetTeam and
    /// JoinTeam alike.
    /// </summary>
    public bool Switched { get; private set; }
    /// <summary>
    /// Marks a side swap that is pending. LastRoundHalf sets it, and the next RoundOfficiallyEnd
    /// applies it to Switched.
    /// </summary>
    public bool HasSwitched { get; private set; }
    /// <summary>
    /// True from RoundEnd until the next RoundStart.
    /// </summary>
    public bool RoundEnded { get; private set; }
    /// <summary>
    /// Keyed by SteamId. Players with id 0 are never added here.
    /// </summary>
    public Dictionary<ulong, PlayerStats> Stats { get; } = new Dictionary<ulong, PlayerStats>();
    public Team TeamASide { get; private set; }
    public MatchTeam TeamA { get; } = new MatchTeam();
    public MatchTeam TeamB { get; } = new MatchTeam();
    public MatchInfo Info { get; } = new MatchInfo();

    /// <summary>
    /// Per-round KAST flags keyed by the long SteamId, while Stats uses ulong. An entry is created
    /// when a player dies, kills or assists, and the whole map is cleared at RoundEnd.
    /// </summary>
    private Dictionary<long, KastOptions> kastStats = new Dictionary<long, KastOptions>();
    /// <summary>
    /// Enemy kills of the current round, searched to detect trades and cleared at RoundEnd.
    /// </summary>
    private List<TradeOption> tradeOptions = new List<TradeOption>();
    private bool entryKillHappened = false;
    /// <summary>
    /// Clan name of the side that won a round before the match started. MatchStarted consumes it
    /// and then resets it to null.
    /// </summary>
    private string knifeRoundWinner;
    /// <summary>
    /// Only Reason is used: RoundEnd writes it and WinPanelMatch reads it to detect a surrender.
    /// </summary>
    private Round _lastRound = new Round();
    /// <summary>
    /// Shared sink for every player with SteamId 0, so their numbers never reach Stats.
    /// </summary>
    private readonly PlayerStats _untrackedPlayerStats = new PlayerStats();

    /// <summary>
    /// Raised only for kills that have a killer, after all their statistics are updated.
    /// </summary>
    public event EventHandler<PlayerKilledStatsEventArgs> PlayerKilledStats;

    public class KastOptions
    {
        /// <summary>
        /// Defaults to true, so a player who gets an entry by killing or assisting still counts as
        /// having survived unless they die.
        /// </summary>
        public bool Survive { get; set; } = true;
        public bool Kill { get; set; }
        public bool Assist { get; set; }
        public bool Traded { get; set; }
        public bool IsKast => Kill || Assist || Survive || Traded;
    }

    public class TradeOption
    {
        public long Victim { get; set; }
        public long Killer { get; set; }
        public float KillTime { get; set; }
    }

    /// <summary>
    /// GetRequiredAnalyzer makes this analyzer depend on MatchAnalyzer. Each subscription here must
    /// have a matching removal in TearDown.
    /// </summary>
    public override void Setup()
    {
        Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().MatchStarted += MatchAnalyzer_MatchStarted;
        Parser.PlayerKilled += Parser_PlayerKilled;
        Parser.LastRoundHalf += Parser_LastRoundHalf;
        Parser.RoundMVP += Parser_RoundMVP;
        Parser.PlayerHurt += Parser_PlayerHurt;
        Parser.RoundStart += Parser_RoundStart;
        Parser.WinPanelMatch += Parser_WinPanelMatch;
        Parser.RoundEnd += Parser_RoundEnd;
        Parser.RoundOfficiallyEnd += Parser_RoundOfficiallyEnd;
        Parser.PlayerTeam += Parser_PlayerTeam;
        Parser.PlayerBind += Parser_PlayerBind;
        Parser.TeamScoreChange += Parser_TeamScoreChange;
    }

    public override void TearDown()
    {
        Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().MatchStarted -= MatchAnalyzer_MatchStarted;
        Parser.PlayerKilled -= Parser_PlayerKilled;
        Parser.LastRoundHalf -= Parser_LastRoundHalf;
        Parser.RoundMVP -= Parser_RoundMVP;
        Parser.PlayerHurt -= Parser_PlayerHurt;
        Parser.RoundStart -= Parser_RoundStart;
        Parser.WinPanelMatch -= Parser_WinPanelMatch;
        Parser.RoundEnd -= Parser_RoundEnd;
        Parser.RoundOfficiallyEnd -= Parser_RoundOfficiallyEnd;
        Parser.PlayerTeam -= Parser_PlayerTeam;
        Parser.PlayerBind -= Parser_PlayerBind;
        Parser.TeamScoreChange -= Parser_TeamScoreChange;

        // The mapping in GetTeam uses Switched as it stands at teardown. A mismatch with the
        // parser's score is only logged.
        if (GetTeam(Team.CounterTerrorist, out var counterTerroristTeam).Score != Parser.CTScore)
        {
            Logger.Error("Failed to count Score of {Team}, Counted: {CountedScore}, Actual: {ActualScore}", counterTerroristTeam, GetTeam(Team.CounterTerrorist).Score, Parser.CTScore);
        }

        if (GetTeam(Team.Terrorist, out var terroristTeam).Score != Parser.TScore)
        {
            Logger.Error("Failed to count Score of {Team}, Counted: {CountedScore}, Actual: {ActualScore}", terroristTeam, GetTeam(Team.Terrorist).Score, Parser.TScore);
        }
    }

    private void MatchAnalyzer_MatchStarted(object sender, MatchStartedEventArgs e)
    {
        Logger.Debug("Match Started");

        // The CT clan name at match start becomes TeamA. This matches GetTeam only while Switched
        // is still false.
        TeamASide = Team.CounterTerrorist;
        TeamA.Name = Parser.CTClanName;
        TeamB.Name = Parser.TClanName;
        // The winner is matched by clan name. If neither name matches, the result is only logged,
        // and the winner is cleared either way so it is applied once.
        if (knifeRoundWinner != null)
        {
            if (TeamA.Name == knifeRoundWinner)
                TeamA.WonKnifeRound = true;
            else if (TeamB.Name == knifeRoundWinner)
                TeamB.WonKnifeRound = true;
            else
                Logger.Error("Couldn't find knife round winner");
            knifeRoundWinner = null;
        }

        Info.MapName = Parser.Map;
    }

    private void Parser_PlayerKilled(object sender, PlayerKilledEventArgs e)
    {
        if (!Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
            return;

        Logger.Debug("Player {@Killer} killed {@Victim}", e.Killer, e.Victim);
        // The victim's entry is made before the killer check, so even a death without a killer
        // ends the victim's Survive flag.
        if (!kastStats.ContainsKey(e.Victim.SteamId))
            kastStats.Add(e.Victim.SteamId, new KastOptions());
        kastStats[e.Victim.SteamId].Survive = false;

        // A kill without a killer, such as the bomb or a fall, only counts as the victim's death.
        if (e.Killer == null)
        {
            GetStats(e.Victim).Deaths += 1;
            return;
        }

        // Ensures an entry exists, because ProcessPlayerKilledStats indexes kastStats by the
        // killer's id directly.
        if (!kastStats.ContainsKey(e.Killer.SteamId))
            kastStats.Add(e.Killer.SteamId, new KastOptions());

        var args = new PlayerKilledStatsEventArgs
        {
            Killer = e.Killer,
            Victim = e.Victim,
            Assister = e.Assister,
            IsHeadshot = e.Headshot,
            KillTime = Parser.CurrentTime,
            IsAttackerBlind = e.AttackerBlind,
            IsNoScope = e.NoScope,
            IsThroughSmoke = e.ThroughSmoke,
            IsFlashAssist = e.AssistedFlash
        };

        // A suicide is tested before a team kill, and neither kind can become a trade or an entry
        // kill.
        if (e.Killer == e.Victim)
        {
            args.IsSuicide = true;
        }
        else if (e.Killer.Team == e.Victim.Team)
        {
            args.IsTeamKill = true;
        }
        else
        {
            // The kill is a trade if the victim had itself killed someone within TradeTime. For
            // example, A kills B at 20.0 and C kills A at 23.0: 3.0 < 5, so it is a trade.
            foreach (var victimTradeOption in tradeOptions.Where(val => val.Killer == e.Victim.SteamId))
            {
                if (Parser.CurrentTime - victimTradeOption.KillTime < TradeTime)
                {
                    args.IsTradeKill = true;
                    break;
                }
            }
            // Only the first enemy kill since the last RoundOfficiallyEnd is an entry kill.
            if (!entryKillHappened)
            {
                entryKillHappened = true;
                args.IsEntryKill = true;
            }
        }

        ProcessPlayerKilledStats(args);
    }

    private void Parser_LastRoundHalf(object sender, LastRoundHalfEventArgs e)
    {
        // The swap is deferred until RoundOfficiallyEnd, so the last round of the half is still
        // scored with the old mapping.
        HasSwitched = true;
        Logger.Debug("Last Round Half");
    }

    private void Parser_RoundMVP(object sender, RoundMVPEventArgs e)
    {
        if (!Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
            return;
        GetStats(e.Player).MVPs++;
    }

    private void Parser_PlayerHurt(object sender, PlayerHurtEventArgs e)
    {
        if (!Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
            return;

        // Negative health is only logged. The damage is still counted.
        if (e.Health < 0)
        {
            Logger.Error("Trying to analyze PlayerHurt with below 0 health {e}", e);
        }

        // Damage is capped at the health the player had. For example, with Hp 30 and HealthDamage
        // 80, 30 is counted. The check below expects e.Player.Hp to still hold the health from
        // before this hit.
        var hpDamage = e.Player.Hp < e.HealthDamage ? e.Player.Hp : e.HealthDamage;
        if (hpDamage > 100)
        {
            Logger.Error("Damage dealth exceeds 100 {e}", e);
        }

        if (e.Player.Hp - hpDamage != e.Health)
        {
            Logger.Warning("Invalid Health {PlayerHP} - {Damage} != {Health} {@e}", e.Player.Hp, hpDamage, e.Health, e);
        }

        // Damage to teammates goes to a separate total. Damage with no attacker is not credited to
        // anyone.
        if (e.Attacker != null)
        {
            if (e.Player.Team == e.Attacker.Team)
            {
                GetStats(e.Attacker).TotalTeamDamage += hpDamage;
            }
            else
            {
                GetStats(e.Attacker).TotalDamage += hpDamage;
            }
        }
        else
        {
            Logger.Debug("Omitting Damage Round: {Round}, Tick: {Tick} {@e}", Parser.CurrentRound, Parser.CurrentTick, e);
        }
    }

    private void Parser_RoundStart(object sender, RoundStartedEventArgs e)
    {
        Logger.Debug("Round started {@e}", e);
        RoundEnded = false;
    }

    private void Parser_WinPanelMatch(object sender, WinPanelMatchEventArgs e)
    {
        // A surrender recorded at the last RoundEnd decides the result before the scores do.
        if (_lastRound.Reason == RoundEndReason.CTSurrender)
        {
            GetTeam(Team.CounterTerrorist).Surrender = true;
            GetTeam(Team.Terrorist).Win = true;
            return;
        }

        if (_lastRound.Reason == RoundEndReason.TerroristsSurrender)
        {
            GetTeam(Team.Terrorist).Surrender = true;
            GetTeam(Team.CounterTerrorist).Win = true;
            return;
        }

        // Higher score wins. On a tie, no team gets Win.
        if (TeamA.Score > TeamB.Score)
        {
            TeamA.Win = true;
            return;
        }

        if (TeamB.Score > TeamA.Score)
        {
            TeamB.Win = true;
            return;
        }
    }

    private void Parser_TeamScoreChange(object sender, TeamScoreChangeEventArgs e)
    {
        Logger.Debug("TeamScoreChange {@e}", e);

        // Reconciles the counted score with the parser's. If it equals OldScore, a RoundEnd was
        // missed and NewScore is adopted without increasing Rounds. If it equals neither value,
        // parsing stops with an exception. For example, counted 7, old 7, new 8 gives 8.
        if (Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
        {
            var team = GetTeam(e.Team);
            if (team.Score == e.OldScore)
            {
                Logger.Warning("Missing Round End in Demo");
                team.Score = e.NewScore;
            }
            else if (team.Score != e.NewScore)
            {
                Logger.Error("Invalid counted Score {Score} != {NewScore}", team.Score, e.NewScore);
                throw new Exception("Counted Score is invalid to the internal parser Score");
            }
        }
    }

    private MatchTeam GetTeam(Team team)
    {
        return GetTeam(team, out var _);
    }

    private MatchTeam GetTeam(Team team, out MatchTeamSide matchTeamSide)
    {
        // XOR with Switched: CounterTerrorist before a switch, or Terrorist after one, gives
        // TeamA. Every other combination gives TeamB.
        if (team == Team.CounterTerrorist ^ Switched)
        {
            matchTeamSide = MatchTeamSide.TeamA;
            return TeamA;
        }
        else
        {
            matchTeamSide = MatchTeamSide.TeamB;
            return TeamB;
        }
    }

    private void Parser_RoundEnd(object sender, RoundEndedEventArgs e)
    {
        Logger.Debug("Round ended {@e}", e);
        RoundEnded = true;

        // The reason is stored even before the match starts, so WinPanelMatch always sees the
        // latest round.
        _lastRound.Reason = e.Reason;

        if (!Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
        {
            // A winner that is neither side leaves any earlier knife round winner unchanged.
            if (e.Winner == Team.Terrorist)
                knifeRoundWinner = Parser.TClanName;
            else if (e.Winner == Team.CounterTerrorist)
                knifeRoundWinner = Parser.CTClanName;
            return;
        }


        // A round whose winner is Spectate adds neither to Rounds nor to either score.
        if (e.Winner != Team.Spectate)
        {
            Rounds++;

            if (e.Winner == Team.CounterTerrorist ^ Switched)
            {
                TeamA.Score += 1;
                Logger.Debug("{TeamName} scored {Score}", TeamA.Name, TeamA.Score);
            }
            else
            {
                TeamB.Score += 1;
                Logger.Debug("{TeamName} scored {Score}", TeamB.Name, TeamB.Score);
            }
        }

        Logger.Debug("TeamA: {a}, TeamB: {b}", TeamA.Score, TeamB.Score);

        // Every tracked player gets the match-wide round count. A player with no KAST entry
        // neither died nor killed nor assisted this round, so they count as KAST.
        foreach (var stat in Stats)
        {
            stat.Value.Rounds = Rounds;

            if (kastStats.TryGetValue((long)stat.Key, out KastOptions kastOptions))
            {
                if (kastOptions.IsKast)
                    GetStats(stat.Key).KastCounter += 1;
            }
            else
                GetStats(stat.Key).KastCounter += 1;
        }

        // Cleared only after the tally, so trades and KAST flags never carry into the next round.
        tradeOptions.Clear();
        kastStats.Clear();
    }

    private void Parser_RoundOfficiallyEnd(object sender, RoundOfficiallyEndedEventArgs e)
    {
        if (HasSwitched)
        {
            HasSwitched = false;
            Switched = !Switched;
            Logger.Debug("Teams switched {Switched}", Switched);
        }

        // Reset here rather than at RoundEnd, so kills between RoundEnd and RoundOfficiallyEnd
        // cannot be entry kills.
        entryKillHappened = false;
    }

    private void Parser_PlayerTeam(object sender, PlayerTeamEventArgs e)
    {
        Logger.Debug("Player Team {@e}", e);
        // A move to Spectate never changes the player's recorded side.
        if (e.Swapped != null && e.NewTeam != Team.Spectate)
        {
            JoinTeam(e.Swapped, e.NewTeam);
        }
    }

    private void Parser_PlayerBind(object sender, PlayerBindEventArgs e)
    {
        Logger.Debug("Player Bind {@e}", e);
        if (e.Player != null && e.Player.Team != Team.Spectate)
        {
            JoinTeam(e.Player);
        }
    }

    /// <summary>
    /// Maps the game side to TeamA or TeamB with the same XOR as GetTeam. Before the match starts,
    /// a player may change side freely; after it starts, the first side is kept and a change is
    /// only logged.
    /// </summary>
    private void JoinTeam(Player p, Team? newTeam = null)
    {
        var team = (newTeam ?? p.Team);
        var teamSide = MatchTeamSide.TeamB;
        if (team == Team.CounterTerrorist ^ Switched)
        {
            teamSide = MatchTeamSide.TeamA;
        }

        if (GetStats(p).Team == null)
        {
            JoinTeam(p, teamSide);
        }
        else if (GetStats(p).Team != teamSide)
        {
            if (Analyzer.GetRequiredAnalyzer<MatchAnalyzer>().IsMatchStarted)
            {
                Logger.Warning("{@Player} trying to join different team {TeamSide}", p, teamSide);
            }
            else
            {
                JoinTeam(p, teamSide);
            }
        }
        else
        {
            Logger.Debug("{@Player} rejoined {TeamSide}", p, teamSide);
        }
    }

    private void JoinTeam(Player p, MatchTeamSide teamSide)
    {
        GetStats(p).Team = teamSide;
        Logger.Debug("{@Player} joined {TeamSide}", p, teamSide);
    }

    private PlayerStats GetStats(Player p)
    {
        return GetStats((ulong)p.SteamId);
    }

    /// <summary>
    /// Creates stats on first use, so callers always get an object. Id 0 returns the shared
    /// untracked sink instead.
    /// </summary>
    private PlayerStats GetStats(ulong steamId)
    {
        if (steamId == 0)
        {
            return _untrackedPlayerStats;
        }
        if (!Stats.ContainsKey(steamId))
        {
            Stats.Add(steamId, new PlayerStats());
        }
        if (Stats.ContainsKey(steamId))
        {
            return Stats[steamId];
        }

        return null;
    }

    private void ProcessPlayerKilledStats(PlayerKilledStatsEventArgs e)
    {
        if (e.IsSuicide)
        {
            GetStats(e.Killer).Suicides += 1;
        }
        else if (e.IsTeamKill)
        {
            GetStats(e.Killer).TeamKills += 1;
        }
        else
        {
            GetStats(e.Killer).PlayerKills += 1;
            if (e.IsHeadshot)
                GetStats(e.Killer).Headshots += 1;

            // Safe to index because Parser_PlayerKilled has already created the killer's entry.
            kastStats[e.Killer.SteamId].Kill = true;

            // Stops at the first match, so one kill credits at most one trade. The traded death
            // goes to the player whom the current victim had killed.
            foreach (var victimTradeOption in tradeOptions.Where(val => val.Killer == e.Victim.SteamId))
            {
                if (e.KillTime - victimTradeOption.KillTime < TradeTime)
                {
                    GetStats(e.Killer).TradeKills += 1;
                    GetStats((ulong)victimTradeOption.Victim).TradedDeaths += 1;
                    // This entry exists because that player died this round, and kastStats and
                    // tradeOptions are cleared together.
                    kastStats[victimTradeOption.Victim].Traded = true;
                    break;
                }
            }
            // Added after the search, so a kill can never count as trading itself.
            tradeOptions.Add(new TradeOption { Victim = e.Victim.SteamId, Killer = e.Killer.SteamId, KillTime = e.KillTime });

            // Credit depends on the killer's side. A killer on neither side gets no entry stats.
            if (e.IsEntryKill)
            {
                if (e.Killer.Team == Team.Terrorist)
                {
                    GetStats(e.Killer).EntryTKills += 1;
                    GetStats(e.Victim).EntryCTDeaths += 1;
                }
                else if (e.Killer.Team == Team.CounterTerrorist)
                {
                    GetStats(e.Killer).EntryCTKills += 1;
                    GetStats(e.Victim).EntryTDeaths += 1;
                }
            }

            if (e.Assister != null)
            {
                // A flash assist counts as FlashAssists when the assister is on the killer's team
                // and as TeamFlashAssists otherwise. It never sets the KAST Assist flag.
                if (e.IsFlashAssist == true)
                {
                    if (e.Assister.Team == e.Killer.Team)
                        GetStats(e.Assister).FlashAssists += 1;
                    else
                        GetStats(e.Assister).TeamFlashAssists += 1;
                }
                else if (e.Assister.Team != e.Victim.Team)
                {
                    GetStats(e.Assister).Assists += 1;
                    if (!kastStats.ContainsKey(e.Assister.SteamId))
                        kastStats.Add(e.Assister.SteamId, new KastOptions());
                    kastStats[e.Assister.SteamId].Assist = true;
                }
            }
        }

        // Deaths and names are updated for every kill that reaches here, including suicides and
        // team kills.
        GetStats(e.Victim).Deaths += 1;
        GetStats(e.Killer).Name = e.Killer.Name;
        GetStats(e.Victim).Name = e.Victim.Name;

        PlayerKilledStats?.Invoke(this, e);
    }
}
