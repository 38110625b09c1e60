using System.Collections.Generic;
using UnityEngine;

namespace NORDEVEX
{
    /// <summary>
    /// Sound effect clips played as one sound, at most once per throttleInterval seconds.
    /// </summary>
    public class AudioBundle : ScriptableObject
    {
        public List<AudioClip> clips = new List<AudioClip>();
        public float throttleInterval = 0.1f;
    }
}
