/*
 * Names the kind of event a recorded map position stands for.
 */
namespace DemoAnalyzer.Analyzers;
public enum PositionType
{
    Kill,
    Death,
    Assist,
    Flash
}
