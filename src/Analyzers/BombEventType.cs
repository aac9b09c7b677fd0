/*
 * Lists the stages of planting, defusing and exploding a bomb.
 */
namespace DemoAnalyzer.Analyzers;
public enum BombEventType
{
    BombPlanting,
    BombPlantingCancelled,
    BombPlanted,
    BombDefusing,
    BombDefusingCancelled,
    BombDefused,
    BombExploded
}
