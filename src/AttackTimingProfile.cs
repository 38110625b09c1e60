/*
 * Serializable holder of one timing profile, created non-null by default.
 */
using System;

namespace NORDEVEX
{
    [Serializable]
    public class AttackTimingProfile
    {
        public TimingProfile tween = new TimingProfile();
    }
}
