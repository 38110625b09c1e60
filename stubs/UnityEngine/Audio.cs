// Stand-in for the Unity engine (UnityEngine): only what this project calls.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_length;

        private AudioClip() { }

        public float length => m_length;
    }

    // Nothing is heard: each sound played logs one line.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_clip;
        [SerializeField] private float m_volume = 1f;
        private float m_PlayTime = float.NegativeInfinity;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }

        public bool isPlaying => m_clip != null && Time.time - m_PlayTime < m_clip.length;

        public void Play()
        {
            if (m_clip == null) return;
            m_PlayTime = Time.time;
            Debug.Log("sound " + m_clip.name);
        }

        public void Stop() => m_PlayTime = float.NegativeInfinity;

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
