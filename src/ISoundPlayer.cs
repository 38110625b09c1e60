namespace NORDEVEX
{
    public interface ISoundPlayer
    {
        // A negative throttleInterval uses the bundle's own interval.
        void PlayThrottledSFXSound(AudioBundle bundle, float throttleInterval = -1f);
    }
}
