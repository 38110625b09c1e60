/*
 * Serializable flags and values that choose how ItemPlayerBase.ConfigureProcData builds an
 * attack's proc data.
 */
using System;
using System.Collections.Generic;
namespace NORDEVEX
{
    [Serializable]
    public class ProcConfiguration
    {
        public bool useStatusEffectProc;

        public bool useProcHandlerBehavior;

        public bool useWeaponSecondaryStats;

        public bool usePresetProcValues;

        public StatusEffectID statusEffectID;

        public List<TieredProcValue> procValues;
    }
}
