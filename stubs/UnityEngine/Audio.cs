// Stand-in for the Unity engine (UnityEngine): only what this project calls.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }
    }

    // Nothing is heard: each sound played logs one line.
    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Debug.Log("sound " + clip.name);
        }
    }
}
