/*
 * Plain data describing a proc; it holds values only and has no behaviour.
 */
namespace NORDEVEX
{
    public struct ProcData
    {
        public bool useProcHandler;
        public StatusEffectID statusEffectID;
        public float chance;
        public float duration;
        public float value;
        public int indicatorParameter;
    }
}
