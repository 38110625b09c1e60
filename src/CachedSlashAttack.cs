/*
 * Keeps a slash's curves, mirror mode, timing, trail pattern and curve configuration together.
 */
namespace NORDEVEX
{
    public struct CachedSlashAttack
    {
        public VectorStream3 slashCurveCached;
        public VectorStream3 slashLookAtCurveCached;
        public SlashMirrorMode slashMirrorCached;
        public TimingProfile timingProfileCached;
        public TrailPattern trailPatternCached;
        public CurveConfiguration curveConfigurationCached;
    }
}
