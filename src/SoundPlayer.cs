/*
 * Keeps the last play time for each bundle. An empty bundle, a request inside the throttle
 * interval, or a hero without an AudioSource plays nothing; otherwise a random clip plays as a
 * one-shot.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NORDEVEX
{
    /// <summary>Plays a random clip of a bundle through the hero's AudioSource, at most once per throttle interval.</summary>
    public class SoundPlayer : ISoundPlayer
    {
        private readonly Hero _hero;
        private readonly Dictionary<AudioBundle, float> _lastPlayed = new Dictionary<AudioBundle, float>();

        public SoundPlayer(Hero hero)
        {
            _hero = hero;
        }

        public void PlayThrottledSFXSound(AudioBundle bundle, float throttleInterval = -1f)
        {
            if (bundle == null || bundle.clips == null || bundle.clips.Count == 0)
            {
                return;
            }

            // An explicit 0 disables throttling. With a last play at 5.0 s and an interval of 0.2
            // s, calls are blocked until 5.2 s.
            var interval = throttleInterval >= 0f ? throttleInterval : bundle.throttleInterval;
            if (_lastPlayed.TryGetValue(bundle, out var last) && Time.time - last < interval)
            {
                return;
            }

            var source = _hero.GetComponent<AudioSource>();
            if (!source)
            {
                return;
            }

            // The time is stored only when a clip actually plays, so a skipped call does not
            // extend the throttle window.
            _lastPlayed[bundle] = Time.time;
            source.PlayOneShot(bundle.clips[Random.Range(0, bundle.clips.Count)]);
        }
    }
}
