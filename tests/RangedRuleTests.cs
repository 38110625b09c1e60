/*
 * Checks the numeric rules behind the crossbow's attacks: first-shot timing and cooldown jitter,
 * pierce and bounce counts, shots per attack, and how the weapon sequence is sped up. Some tests
 * edit the crossbow's StandardRangedWeapon fields in the setup JSON before loading. Others change
 * the live item's stats and call the weapon's methods directly. Start steps two frames so the
 * weapon exists before it is fetched by item id 101.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using NORDEVEX;
using NORDEVEX.WeaponSystem;
using UnityEngine;
using Xunit;

/// <summary>The rules the ranged jobs rest on, through a running crossbow.</summary>
public class RangedRuleTests
{
    private static StandardRangedWeapon Start(Run run)
    {
        run.Seconds(0.04f);
        return Run.Weapon<StandardRangedWeapon>(101);
    }

    private static JsonObject Weapon(JsonNode j) => Run.Fields(j, "CrossbowWeapon", "StandardRangedWeapon");

    /// <summary>
    /// Timestamps of the crossbow's attack lines, parsed from the "[t]" prefix.
    /// </summary>
    private static float[] AttackTimes(Run run) => run.Lines.Where(l => l.Contains("attack entity") && l.Contains("itemInstanceID=101"))
        .Select(l => float.Parse(l.Substring(1, l.IndexOf(']') - 1), CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void FirstDelayIsRandomAndCooldownJitterScalesEvenly()
    {
        using var run = new Run("crossbow", j => Weapon(j)["cooldownJitter"] = 0.2);
        run.Seconds(8f);
        var times = AttackTimes(run);
        // The first attack falls between 0.1 and 0.92 s.
        Assert.InRange(times[0], 0.1f, 0.92f);
        var gaps = times.Zip(times.Skip(1), (a, b) => b - a).ToArray();
        // A 0.9 s cooldown with 0.2 jitter puts each gap in 0.72 to 1.08 s, widened by 0.021 for
        // frame steps. A spread of more than 0.04 between gaps shows the jitter varies.
        Assert.All(gaps, g => Assert.InRange(g, 0.9f * 0.8f - 0.021f, 0.9f * 1.2f + 0.021f));
        Assert.True(gaps.Max() - gaps.Min() > 0.04f);
    }

    [Fact]
    public void PierceCountsPerPassthroughMode()
    {
        using var run = new Run("crossbow");
        var weapon = Start(run);
        Run.One<Hero>().CharacterStat.pierce = 1f;
        weapon.InstancedItem.IntrinsicStats.Add(new ItemPowerUp { itemStatID = ItemStatID.Pierce, value = 2.4f });
        weapon.InstancedItem.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.Pierce, value = 0.6f });
        weapon.InstancedItem.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.Pierce, value = 0.6f });
        // The same stats give 3 for None and Always but 5 for Counting and OnCrit. The stats are
        // hero pierce 1, intrinsic 2.4 and two 0.6 power-ups.
        var expected = new Dictionary<WeaponShot.PassthroughMode, int>
        {
            { WeaponShot.PassthroughMode.None, 3 }, { WeaponShot.PassthroughMode.Always, 3 },
            { WeaponShot.PassthroughMode.Counting, 5 }, { WeaponShot.PassthroughMode.OnCrit, 5 }
        };
        foreach (var pair in expected)
        {
            // Changing the mode on the live shot type and building a fresh attack component shows
            // each mode's count and flags without restarting the run.
            weapon.WeaponShotType.passthroughMode = pair.Key;
            var attack = weapon.CreateAttackComponent();
            Assert.Equal(pair.Value, attack.passthroughCount);
            Assert.Equal(pair.Key == WeaponShot.PassthroughMode.Always, attack.alwayPassthrough);
            Assert.Equal(pair.Key == WeaponShot.PassthroughMode.OnCrit, attack.passthroughOnCrit);
        }
    }

    [Fact]
    public void BounceCountsPerPolicy()
    {
        // Fixed: intrinsic plus the first Bounces power-up; Chance at 1: capped by intrinsicBounces; chain: the tiered count on top.
        foreach (var (policy, expected) in new[] { ("Fixed", 3), ("Chance", 2), ("ChanceToChainBounces", 7) })
        {
            using var run = new Run("crossbow", j =>
            {
                Weapon(j)["enableBounces"] = true;
                Weapon(j)["bounceConfiguration"] = new JsonObject { ["bouncePolicy"] = policy, ["intrinsicBounces"] = 2 };
                Run.Fields(j, "Crossbow", null)["secondaryStats"] = JsonNode.Parse(
                    "[{\"statID\":\"ChanceBounces\",\"values\":[1]},{\"statID\":\"Bounces\",\"values\":[4]}]");
                Run.Fields(j, "Hero", "WeaponEquipper")["equippedItems"][0]["PowerUps"].AsArray()
                    .Add(new JsonObject { ["itemStatID"] = "Bounces", ["value"] = 1 });
            });
            run.Seconds(1.5f);
            var line = run.Lines.First(l => l.Contains("attack entity"));
            // The first attack line carries the expected bounce count, and a passthrough count one
            // higher than it.
            Assert.Matches($"passthroughCount={expected + 1}\\b", line);
            Assert.Matches($"bounces={expected}\\b", line);
        }
    }

    [Fact]
    public void ShotsPerAttackFromIntrinsicPowerUpAndChanceProjectiles()
    {
        using var run = new Run("crossbow");
        var weapon = Start(run);
        var item = weapon.InstancedItem;
        // A plain crossbow fires one shot with no bonus. Intrinsic 3 plus a power-up of 2 gives 5,
        // and a ChanceProjectiles of 1 reports a bonus of 1.
        Assert.Equal(1, weapon.GetShotsPerAttack(out var bonus));
        Assert.Equal(0, bonus);
        item.IntrinsicStats.Add(new ItemPowerUp { itemStatID = ItemStatID.Projectiles, value = 3 });
        item.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.Projectiles, value = 2 });
        item.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.ChanceProjectiles, value = 1 });
        Assert.Equal(5, weapon.GetShotsPerAttack(out bonus));
        Assert.Equal(1, bonus);

        // In Chance bonus mode, a Projectiles power-up of 2 leaves the count at 1.
        using var chance = new Run("crossbow", j => Weapon(j)["shotsPerAttackBonusMode"] = "Chance");
        weapon = Start(chance);
        weapon.InstancedItem.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.Projectiles, value = 2 });
        Assert.Equal(1, weapon.GetShotsPerAttack(out _));
    }

    [Fact]
    public void SequenceSpeedsUpOnlyToFitTheCooldown()
    {
        // A 1.2 s appear against the 0.9 s cooldown is squeezed to 0.9. noSequenceTimeScale keeps
        // the full 1.2, and 0.5 already fits, so it is unchanged.
        foreach (var (noTimeScale, appear, expected) in new[] { (false, 1.2f, 0.9f), (true, 1.2f, 1.2f), (false, 0.5f, 0.5f) })
        {
            using var run = new Run("crossbow", j =>
            {
                var shot = Weapon(j)["weaponShotType"];
                shot["weaponAppearDuration"] = appear;
                shot["weaponAppearSpeed"] = 0;
                shot["weaponDisappearSpeed"] = 0;
                shot["noSequenceTimeScale"] = noTimeScale;
            });
            var weapon = Start(run);
            // Waits for the action to start, then counts frames until it ends; frames times 0.02
            // is the sequence length.
            while (!weapon.IsInAction)
            {
                run.Seconds(0.02f);
            }
            var frames = 0;
            while (weapon.IsInAction)
            {
                run.Seconds(0.02f);
                frames++;
            }
            // Allows for frame rounding: 0.03 below and 0.05 above.
            Assert.InRange(frames * 0.02f, expected - 0.03f, expected + 0.05f);
        }
    }
}
