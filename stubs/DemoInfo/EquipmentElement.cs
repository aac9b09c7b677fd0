// Stand-in for the DemoInfo demo parser: the grenades the analyzers tell apart, numbered as projectile model indexes.
namespace DemoInfo;

public enum EquipmentElement
{
    Molotov = 502,
    Incendiary = 503,
    Smoke = 505
}
