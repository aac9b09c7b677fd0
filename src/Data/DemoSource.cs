/*
 * Lists where a demo came from; None is the default.
 */
namespace DemoAnalyzer.Data;
public enum DemoSource
{
    None,
    Valve,
    FaceIt
}
