/*
 * Read-only hero stats: the stat set, curse duration and damage ratio, and lamb data.
 */
using Unity.Mathematics;

namespace NORDEVEX
{
    public interface ICharacterStatProvider
    {
        CharacterStat CharacterStat { get; }
        float GetCurseStatusDuration { get; }
        float GetCurseStatusDamageBaseRatio { get; }
        // x: duration, y: value
        float2 GetLambStatusData { get; }
    }
}
