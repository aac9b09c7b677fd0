/*
 * Log events of Warning and above go to standard error, so standard output holds only the kill
 * lines and the final JSON. The analyzers share one parser and are set up in the order added, so
 * MatchAnalyzer's handlers run before the others' on any event they share.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using DemoAnalyzer;
using DemoAnalyzer.Analyzers;
using DemoInfo;
using Serilog;
using Serilog.Events;

// Runs one demo through every analyzer, printing each kill as it is counted and the results at the end.
Log.Logger = new LoggerConfiguration()
    .MinimumLevel.Warning()
    .WriteTo.Console(standardErrorFromLevel: LogEventLevel.Verbose)
    .CreateLogger();

using var input = File.OpenRead(args[0]);
var analyzer = new Analyzer(new DemoParser(input));
analyzer.AddAnalyzer(new MatchAnalyzer());
var stats = analyzer.AddAnalyzer(new StatsAnalyzer());
var roundEvents = analyzer.AddAnalyzer(new RoundEventAnalyzer());
var ranks = analyzer.AddAnalyzer(new RankAnalyzer());

// Must be attached before Analyze, because this event is raised while the demo plays.
stats.PlayerKilledStats += (_, e) => Console.WriteLine(
    $"{e.Killer.Name} killed {e.Victim.Name} headshot: {e.IsHeadshot}, trade: {e.IsTradeKill}, entry: {e.IsEntryKill}");
analyzer.Analyze();

var options = new JsonSerializerOptions { WriteIndented = true, IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
Console.WriteLine(JsonSerializer.Serialize(new
{
    stats.Info, stats.TeamA, stats.TeamB, stats.Rounds, stats.Stats, roundEvents.RoundData, ranks.RankUpdates
}, options));
Log.CloseAndFlush();
