/*
 * The match's map name, null until something sets it.
 */
namespace DemoAnalyzer.Data;
public class MatchInfo
{
    public string? MapName { get; set; }
}
