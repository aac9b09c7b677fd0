using DemoInfo;
using Serilog;

namespace DemoAnalyzer.Analyzers;
/// <summary>
/// Base of every analyzer. The runner sets Parser, Analyzer and Logger when the analyzer is added,
/// calls Setup before the demo plays and TearDown after it.
/// </summary>
public abstract class GenericDemoAnalyzer
{
    public DemoParser Parser { get; set; } = null!;
    public Analyzer Analyzer { get; set; } = null!;
    public ILogger Logger { get; set; } = null!;

    public abstract void Setup();
    public abstract void TearDown();
}
