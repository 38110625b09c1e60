/*
 * Drives the melee setups in small time steps and checks each weapon two ways: through its live
 * state (attack entity enabled, model transform, material values, AttackCount) and through the
 * attack lines the run logs. Strikes picks one item's attack lines of a given impact kind, and At
 * reads a vector printed in such a line. Until advances 0.02 s at a time until a condition holds,
 * so most tests wait for an event, look, then wait for the action to end. Several tests rewrite
 * the setup's JSON through the callback given to Run, before the run starts.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using NORDEVEX;
using UnityEngine;
using Xunit;

/// <summary>The melee weapon jobs and their behaviours, through the sword, sword-controller and spear setups.</summary>
public class MeleeJobTests
{
    /// <summary>
    /// The comma after the id keeps id 40 from matching lines of item 401, and the default kind
    /// leaves out trigger strikes such as thunder and tridents.
    /// </summary>
    private static string[] Strikes(Run run, int id, string kind = "impactType=Normal") =>
        run.Lines.Where(l => l.Contains("attack entity") && l.Contains("itemInstanceID=" + id + ",") && l.Contains(kind)).ToArray();

    /// <summary>
    /// Reads from the end of key up to the next ')' and parses three comma-separated floats. For
    /// example, key "Translation{Value=(" on "Translation{Value=(1.00, 1.20, 0.00)}" gives (1, 1.2,
    /// 0); the spaces before numbers parse under the invariant culture.
    /// </summary>
    private static Vector3 At(string line, string key)
    {
        var start = line.IndexOf(key, StringComparison.Ordinal) + key.Length;
        var v = line.Substring(start, line.IndexOf(')', start) - start).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }

    /// <summary>
    /// Checks before each step, so a condition already true costs no time; after 500 steps, 10
    /// simulated seconds, the final assert fails the test instead of looping on.
    /// </summary>
    private static void Until(Run run, Func<bool> done)
    {
        for (var i = 0; i < 500 && !done(); i++)
        {
            run.Seconds(0.02f);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Lets the sword setup run 0.04 s before weapon 201 is looked up.
    /// </summary>
    private static StandardMeleeWeapon Sword(Run run)
    {
        run.Seconds(0.04f);
        return Run.Weapon<StandardMeleeWeapon>(201);
    }

    private static JsonObject SwordFields(JsonNode j) => Run.Fields(j, "SwordWeapon", "StandardMeleeWeapon");

    [Fact]
    public void Job06_SwordSlashSweepsTheModelAndEnablesTheAttackEntityOnlyDuringTheStrike()
    {
        using var run = new Run("sword");
        var weapon = Sword(run);
        // The attack entity stays disabled until the strike begins, which the Swing sound marks.
        Assert.False(Run.Entities.GetEnabled(weapon.AttackEntity));
        Until(run, () => run.Count("sound Swing") == 1);
        Assert.True(Run.Entities.GetEnabled(weapon.AttackEntity));
        Assert.True(weapon.AttackTransform.gameObject.activeSelf);
        // The dissolve value is 0 and the trail is on during the strike; afterwards the dissolve
        // is 1 and the trail goes off exactly once.
        Assert.Equal(0f, weapon.WeaponMaterial.GetFloat("_DissolveIntensity"));
        Assert.Equal(1, run.Count("trail SwordWeapon(Clone) on"));
        var strikeStart = weapon.AttackTransform.position;
        run.Seconds(0.1f);
        // Moving more than 0.5 in 0.1 s shows the slash curve sweeping the model.
        Assert.True(Vector3.Distance(strikeStart, weapon.AttackTransform.position) > 0.5f);
        Until(run, () => !weapon.IsInAction);
        Assert.False(Run.Entities.GetEnabled(weapon.AttackEntity));
        Assert.False(weapon.AttackTransform.gameObject.activeSelf);
        Assert.Equal(1f, weapon.WeaponMaterial.GetFloat("_DissolveIntensity"));
        Assert.Equal(1, run.Count("trail SwordWeapon(Clone) off"));
        // The action is waited out after two more seconds, so strike lines, AttackCount and enemy
        // 0 hits are compared with no strike half done.
        run.Seconds(2f);
        Until(run, () => !weapon.IsInAction);
        var strikes = Strikes(run, 201);
        Assert.True(strikes.Length >= 3);
        Assert.Equal(strikes.Length, weapon.AttackCount);
        Assert.All(strikes, l => Assert.Contains("damage=24,", l));
        Assert.Equal(strikes.Length, run.Count("hit: attack entity 2 on enemy 0"));
    }

    [Fact]
    public void Job19_ThunderStrikesANearbyEnemyAtHalfDamageAndStuns()
    {
        using var run = new Run("sword");
        run.Seconds(2f);
        // Each sword hit on an enemy should call one thunder strike, giving equal counts of
        // trigger lines, Lightning effects at (3, 0, 4) and Thunder sounds.
        var hits = run.Count("hit: attack entity 2 on");
        var strikes = Strikes(run, 201, "impactType=Trigger");
        Assert.True(hits >= 2);
        Assert.Equal(hits, strikes.Length);
        Assert.Equal(hits, run.Count("effect Lightning at (3.00, 0.00, 4.00)"));
        Assert.Equal(hits, run.Count("sound Thunder"));
        // Damage 12 is half the sword's 24 checked in Job06, and the stun lasts 0.6 s.
        Assert.All(strikes, l => Assert.Contains("damage=12,", l));
        Assert.All(strikes, l => Assert.Contains("procData={statusEffectID=Stun, chance=1, duration=0.6,", l));
        Assert.All(strikes, l => Assert.Contains("totalLifetime=0.25", l));
        Assert.True(run.Count("status Stun on enemy 1 for 0.6s") >= hits - 1);
    }

    [Fact]
    public void Job08_ControllerSlashUsesTheControllersHitboxAndAttackCurve()
    {
        using var run = new Run("sword-controller");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardMeleeWeapon>(301);
        var controller = weapon.AttackTransform.GetComponent<MeleeWeaponController>();
        Until(run, () => run.Count("sound Chop") == 1);
        Assert.True(Run.Entities.GetEnabled(weapon.AttackEntity));
        run.Seconds(0.1f);
        // The controller's attack curve runs 0.1 up and 0.1 ahead of the slash curve all along.
        Assert.Equal(0.1414f, Vector3.Distance(controller.ModelTransform.position, weapon.AttackTransform.position), 3);
        Assert.True(controller.ModelTransform.gameObject.activeSelf);
        Until(run, () => !weapon.IsInAction);
        Assert.False(controller.ModelTransform.gameObject.activeSelf);
        Assert.False(Run.Entities.GetEnabled(weapon.AttackEntity));
        Assert.Equal(Vector3.zero, weapon.AttackTransform.localScale);
        run.Seconds(2f);
        var strikes = Strikes(run, 301);
        Assert.True(strikes.Length >= 2);
        Assert.All(strikes, l => Assert.Contains("damage=20,", l));
        // Each strike uses the controller's sphere of radius 1.2, and hits are counted by this
        // weapon's own entity index rather than a fixed number.
        Assert.All(strikes, l => Assert.Contains("sphere r=1.2", l));
        Assert.Equal(strikes.Length, run.Count("hit: attack entity " + weapon.AttackEntity.Index + " on enemy"));
    }

    [Fact]
    public void Job07_SpearAlternatesThrustAndSlashFistPunchesRapierLunges()
    {
        using var run = new Run("spear");
        run.Seconds(0.04f);
        var spear = Run.Weapon<StandardMeleeWeapon>(401);
        var patterns = new System.Collections.Generic.List<TrailPattern>();
        for (var i = 0; i < 4; i++)
        {
            Until(run, () => Run.Entities.GetEnabled(spear.AttackEntity) && spear.AttackCount == i + 1);
            patterns.Add(spear.GetTrailInfo().pattern);
            // Waiting for the action to end between passes makes each recorded pattern belong to a
            // separate strike, four in a row.
            Until(run, () => !spear.IsInAction);
        }
        Assert.Equal(new[] { TrailPattern.Thrust, TrailPattern.Slash, TrailPattern.Thrust, TrailPattern.Slash }, patterns);
        Assert.Equal(4, Strikes(run, 401).Length);
        var punches = Strikes(run, 402);
        Assert.NotEmpty(punches);
        Assert.All(punches, l => Assert.Equal(1.2f, At(l, "Translation{Value=(").y, 2));
        var lunges = Strikes(run, 403);
        Assert.True(lunges.Length >= 5);
        Assert.All(lunges, l => Assert.Contains("LifeTimeComponent{lifetime=0.13, totalLifetime=0.15}", l));
        Assert.All(lunges, l => Assert.DoesNotContain("box (0.50, 0.50, 1.00)", l));
        Assert.False(Run.Entities.GetEnabled(Run.Weapon<StandardMeleeWeapon>(403).AttackEntity));
    }

    [Fact]
    public void Job20_TridentsRiseOncePerAttackAroundTheHit()
    {
        using var run = new Run("spear");
        run.Seconds(0.04f);
        var spear = Run.Weapon<StandardMeleeWeapon>(401);
        Until(run, () => spear.AttackCount == 1);
        // A second proc that finds no point off the level leaves the first attack's tridents be.
        Until(run, () => Strikes(run, 401, "impactType=Trigger").Length > 0);
        var behavior = spear.GetComponent<TridentWeaponBehavior>();
        behavior.AttackTrigger(null, null);
        behavior.ProcOnHit(new ProcPoint { position = new Vector3(100, 0, 100) });
        Until(run, () => !spear.IsInAction);
        run.Seconds(0.3f);
        Assert.True(run.Count("hit: attack entity " + spear.AttackEntity.Index + " on enemy") >= 2);
        var tridents = Strikes(run, 401, "impactType=Trigger");
        // Only six trident lines exist after two or more hits and the extra proc, the "once per
        // attack" of the test's name; each points nearly straight up, y above 0.9.
        Assert.Equal(6, tridents.Length);
        Assert.All(tridents, l => Assert.Contains("projectileOrbitType=CircularPath", l));
        Assert.All(tridents, l => Assert.True(At(l, "direction=(").y > 0.9f));
        Assert.True(run.Count("sound Rumble") >= 2);
        Assert.True(run.Count("sound TridentRise") >= 2);
        // A proc sent straight to the weapon after the action adds no tridents; the new trigger
        // strikes come from item 402, aimed straight down and locked at ground level.
        spear.HandleProc(new ProcPoint { position = new Vector3(0.4f, 0, 2.2f) });
        run.Seconds(0.2f);
        Assert.Equal(6, Strikes(run, 401, "impactType=Trigger").Length);
        var dropping = Strikes(run, 402, "impactType=Trigger");
        Assert.NotEmpty(dropping);
        Assert.All(dropping, l => Assert.Contains("direction=(0.00, -1.00, 0.00), lockAtGroundLevelHandle=True", l));
    }

    [Fact]
    public void Job09_ShutdownMidSlashEndsTheActionAndDestroysEntityAndModel()
    {
        using var run = new Run("sword");
        var weapon = Sword(run);
        // Shutdown comes after the action begins but before the Swing sound, so no strike has
        // started.
        Until(run, () => weapon.IsInAction);
        var entity = weapon.AttackEntity;
        var model = weapon.AttackTransform.gameObject;
        weapon.Shutdown();
        Assert.False(weapon.IsInAction);
        Assert.False(Run.Entities.Exists(entity));
        run.Seconds(0.5f);
        // model == null uses UnityEngine.Object's equality, which treats a destroyed object as
        // null although the reference is still held.
        Assert.True(model == null);
        Assert.Equal(0, run.Count("sound Swing"));
    }

    [Fact]
    public void Job11_SetSlashCurveReplacesTheNextSlashAndAnchoredPositionMovesTheModel()
    {
        using var run = new Run("sword");
        var weapon = Sword(run);
        // The cached slash parameters are passed back unchanged, so only the path, mirror mode and
        // trail pattern differ for the next slash.
        var cached = weapon.CachedSlashAttackParam();
        Assert.Equal(SlashMirrorMode.Alternative, cached.slashMirrorCached);
        var curve = new VectorStream3();
        // A path at height 3 from z 0 to 1; with the anchor 1 above the hero the model reaches
        // about 4, so the y range shows the new curve in use.
        curve.points.AddRange(new[] { new Vector3(0, 3, 0), new Vector3(0, 3, 1) });
        weapon.SetSlashCurve(cached.curveConfigurationCached, curve, cached.slashLookAtCurveCached, cached.timingProfileCached,
            SlashMirrorMode.None, TrailPattern.Thrust);
        Until(run, () => run.Count("sound Swing") == 1);
        Assert.Equal(TrailPattern.Thrust, weapon.GetTrailInfo().pattern);
        Assert.InRange(weapon.AttackTransform.position.y, 3.9f, 4.01f);
        Until(run, () => !weapon.IsInAction);
        // Setting AnchoredPosition writes the model's local position at once, with no slash
        // running.
        weapon.AnchoredPosition = new Vector3(1, 2, 3);
        Assert.Equal(new Vector3(1, 2, 3), weapon.AttackTransform.localPosition);
    }

    [Fact]
    public void MirrorAlternativeFlipsEachSlashNoneNever()
    {
        foreach (var mode in new[] { "Alternative", "None" })
        {
            using var run = new Run("sword", j => SwordFields(j)["mirrorMode"] = mode);
            run.Seconds(3f);
            // The side of each strike is the sign of its logged x; Alternative must flip it on
            // every strike and None must keep it.
            var sides = Strikes(run, 201).Select(l => Math.Sign(At(l, "Translation{Value=(").x)).ToArray();
            Assert.True(sides.Length >= 4);
            for (var i = 1; i < sides.Length; i++)
            {
                Assert.Equal(mode == "Alternative" ? -sides[i - 1] : sides[i - 1], sides[i]);
            }
        }
    }

    [Fact]
    public void SlashSpeedsUpOnlyWhenLongerThanTheCooldown()
    {
        // speed becomes the only value of the second base stat. With 0.6 the action should take
        // 0.6 s, and with 1.5 it should keep 1.0 s, so the slash is squeezed only when the stat is
        // below that length.
        foreach (var (speed, lasts) in new[] { (0.6, 0.6f), (1.5, 1.0f) })
        {
            using var run = new Run("sword", j => Run.Fields(j, "Sword", null)["baseStats"][1]["values"] = new JsonArray(speed));
            var weapon = Sword(run);
            Until(run, () => weapon.IsInAction);
            // Counts 0.02 s steps while the action lasts: 30 steps give 0.6 s, and ±0.03 allows
            // about one step either way.
            var frames = 0;
            for (; weapon.IsInAction; frames++)
            {
                run.Seconds(0.02f);
            }
            Assert.InRange(frames * 0.02f, lasts - 0.03f, lasts + 0.03f);
        }
    }

    [Fact]
    public void ThrustReachesAtLeastItsMinRangePercent()
    {
        // Rapier lunge from the anchor 1 above the hero to the enemy pinned at 1.5: its flat length is the stretch.
        var flat = new Vector2(0.4f, 1.9f).magnitude;
        // flat is sqrt(0.16 + 3.61) ≈ 1.942. At 0.8 the expected depth is 1.942 × 2.4 / sqrt(3.77
        // + 0.25) ≈ 2.324, a 2.4 reach taken along the 0.5 height difference and scaled to its
        // flat part. At 0.5 the expected depth is 1.942 itself.
        foreach (var (percent, length) in new[] { (0.8, flat * 2.4f / Mathf.Sqrt(flat * flat + 0.25f)), (0.5, flat) })
        {
            using var run = new Run("spear", j => Run.Fields(j, "RapierWeapon", "StandardMeleeWeapon")["thrustMinRangePercent"] = percent);
            run.Seconds(0.3f);
            var lunge = Strikes(run, 403).First();
            Assert.Equal(length, At(lunge, "box (").z, 2);
        }
    }

    [Fact]
    public void TridentPointsStayInsideTheLevelAndApart()
    {
        using var run = new Run("spear", j =>
        {
            // A 3 by 3 level bounds points to ±1.5. Index 2 is removed before index 1 so the
            // second removal still hits the original second item, leaving only the first.
            Run.Fields(j, "Level", "LevelLayout")["size"] = new JsonArray(3, 3);
            Run.Fields(j, "Hero", "WeaponEquipper")["equippedItems"].AsArray().RemoveAt(2);
            Run.Fields(j, "Hero", "WeaponEquipper")["equippedItems"].AsArray().RemoveAt(1);
        });
        run.Seconds(3f);
        var points = run.Lines.Where(l => l.Contains("effect Portal at")).Select(l => At(l, "Portal at (")).ToArray();
        Assert.True(points.Length >= 6);
        Assert.All(points, p => Assert.True(Mathf.Abs(p.x) <= 1.5f && Mathf.Abs(p.z) <= 1.5f));
        // Chunk(6) cuts the Portal points into waves in log order and drops a last group under
        // six; within a wave, the distinct points must lie at least 0.8 apart.
        foreach (var wave in points.Chunk(6).Where(c => c.Length == 6))
        {
            var distinct = wave.Distinct().ToArray();
            Assert.All(distinct, p => Assert.All(distinct.Where(q => q != p), q => Assert.True(Vector3.Distance(p, q) >= 0.8f)));
        }
    }

    [Fact]
    public void ThunderFallsBackToAShortStunAndARandomSpot()
    {
        // Without the first secondary stat, the thunder stun falls back to 0.3 s, and a proc at
        // (10, 0, -10) logs the Cache empty line for its random spot.
        using var run = new Run("sword", j => Run.Fields(j, "Sword", null)["secondaryStats"].AsArray().RemoveAt(0));
        var weapon = Sword(run);
        weapon.HandleProc(new ProcPoint { position = new Vector3(10, 0, -10) });
        run.Seconds(0.04f);
        Assert.Equal(1, run.Count("Cache empty, hit random position around float3(10f, 0f, -10f)"));
        var strike = Strikes(run, 201, "impactType=Trigger").Single();
        Assert.Contains("duration=0.3,", strike);
        var at = At(strike, "Translation{Value=(");
        // The strike lands on the ground within 4 of the proc point on the flat; 4.01 allows for
        // the two-decimal printing.
        Assert.InRange((new Vector2(at.x, at.z) - new Vector2(10, -10)).magnitude, 0f, 4.01f);
        Assert.Equal(0f, at.y);
    }
}
