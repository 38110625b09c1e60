/*
 * Checks how crossbow weapon 101 fills its attack's proc data and impact, and the numbers of its
 * extra curse and lamb debuffs. Start rewrites the weapon's procConfiguration JSON, and optionally
 * more, before a new run, lets it run 0.04 s and returns the weapon. Configure then builds a fresh
 * AttackComponent and passes it by ref to ConfigureProcData, so each check sees one configuration
 * pass.
 */
using System.Text.Json.Nodes;
using NORDEVEX;
using UnityEngine;
using Xunit;

/// <summary>On-hit proc data and debuff numbers (ItemPlayerBase), through a running crossbow.</summary>
public class ProcRuleTests
{
    private static StandardRangedWeapon Start(string procConfiguration, System.Action<JsonNode> more = null)
    {
        new Run("crossbow", j =>
        {
            Run.Fields(j, "CrossbowWeapon", "StandardRangedWeapon")["procConfiguration"] = JsonNode.Parse(procConfiguration);
            more?.Invoke(j);
        }).Seconds(0.04f);
        return Run.Weapon<StandardRangedWeapon>(101);
    }

    private static AttackComponent Configure(StandardRangedWeapon weapon)
    {
        var attack = weapon.CreateAttackComponent();
        weapon.ConfigureProcData(ref attack);
        return attack;
    }

    [Fact]
    public void ProcDataOrderHandlerPresetSecondaryStatsThenImpact()
    {
        const string preset = "\"useStatusEffectProc\":true,\"statusEffectID\":\"Burn\",\"usePresetProcValues\":true,\"procValues\":[{\"chance\":0.5,\"duration\":2,\"value\":10}]";
        // With the proc handler on, the chance is 0.75 although the preset says 0.5; a PROC_CHANCE
        // secondary stat of 0.3 then replaces it.
        var weapon = Start("{\"useProcHandlerBehavior\":true," + preset + "}");
        var attack = Configure(weapon);
        Assert.True(attack.hasProc && attack.procData.useProcHandler);
        Assert.Equal(0.75f, attack.procData.chance);
        ((InventoryWeaponData)weapon.WeaponData).secondaryStats.Add(new TieredStatValue { statID = ItemStatID.PROC_CHANCE, values = { 0.3f } });
        Assert.Equal(0.3f, Configure(weapon).procData.chance);

        // With preset values alone, chance 0.5 and duration 2 come through, and the hero's
        // DAMAGE_OVER_TIME_BONUS of 20 turns value 10 into 12, matching 10 × 1.2.
        weapon = Start("{" + preset + "}", j => Run.Fields(j, "Hero", "Hero")["characterStat"]["stats"].AsArray()
            .Add(new JsonObject { ["id"] = "DAMAGE_OVER_TIME_BONUS", ["value"] = 20 }));
        attack = Configure(weapon);
        Assert.Equal((StatusEffectID.Burn, 0.5f, 2f), (attack.procData.statusEffectID, attack.procData.chance, attack.procData.duration));
        Assert.Equal(12f, attack.procData.value, 3);

        // Taking the proc from weapon secondary stats gives Stun with chance 1 and duration 0 on
        // this crossbow.
        weapon = Start("{\"useStatusEffectProc\":true,\"statusEffectID\":\"Stun\",\"useWeaponSecondaryStats\":true}");
        attack = Configure(weapon);
        Assert.Equal((StatusEffectID.Stun, 1f, 0f), (attack.procData.statusEffectID, attack.procData.chance, attack.procData.duration));

        // Here there is no proc at all. The item carries tag 3, matching the dynamic secondary
        // damage data, so the attack takes its Pierce impact; ProcessModifyImpact then leaves the
        // Bullet set by hand.
        weapon = Start("{}");
        weapon.InstancedItem.Tags.Add(new ItemTag { value = 3 });
        weapon.InstancedItem.DynamicSecondaryDamageData = new DynamicSecondaryDamageData { impactType = ImpactType.Pierce, itemTag = new ItemTag { value = 3 } };
        attack = Configure(weapon);
        Assert.False(attack.hasProc);
        Assert.Equal(ImpactType.Pierce, attack.impactType);
        attack.impactType = ImpactType.Bullet;
        weapon.ProcessModifyImpact(ref attack);
        Assert.Equal(ImpactType.Bullet, attack.impactType);
    }

    [Fact]
    public void CurseAndLambNumbers()
    {
        using var run = new Run("crossbow");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(101);
        var item = weapon.InstancedItem;
        Assert.Equal(StatusEffectID.None, weapon.GetAdditionProcData().statusEffectID);

        item.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.LAMB_DEBUFF_ON_HIT, value = 20 });
        var lambBonus = ScriptableObject.CreateInstance<DynamicPowerUpResolver>();
        lambBonus.powerupStatID = PowerUpStatID.APPLY_LAMB_DEBUFF_ON_HIT_INCREASE;
        lambBonus.values.Add(0.2f);
        item.DynamicPowerUps.Add(new DynamicPowerUpResolverBase { dynamicPowerUpResolver = lambBonus });
        var lamb = weapon.GetAdditionProcData();
        Assert.Equal(StatusEffectID.TakeLessDmg, lamb.statusEffectID);
        // One LAMB_DEBUFF_ON_HIT of 20 plus an increase resolver of 0.2 gives TakeLessDmg with
        // chance 0.2, value 0.5 and duration 2.
        Assert.Equal((0.2f, 0.5f, 2f), (lamb.chance, lamb.value, lamb.duration));

        item.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.KILL_MORE, value = 10 });
        item.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.KILL_MORE, value = 15 });
        var curseBonus = ScriptableObject.CreateInstance<DynamicPowerUpResolver>();
        curseBonus.powerupStatID = PowerUpStatID.APPLY_KILL_MORE_EFFECT_BONUS;
        curseBonus.values.Add(-0.5f);
        item.DynamicPowerUps.Add(new DynamicPowerUpResolverBase { dynamicPowerUpResolver = curseBonus });
        // With curse power-ups added, the curse replaces the lamb debuff. Its chance 0.25 matches
        // the two KILL_MORE values, 10 and 15, taken together as a percent, and with the -0.5
        // resolver its value is 0.
        var curse = weapon.GetAdditionProcData();
        Assert.Equal(StatusEffectID.TakeMoreDmg, curse.statusEffectID);
        Assert.Equal((0.25f, 0f, 3f), (curse.chance, curse.value, curse.duration));
    }
}
