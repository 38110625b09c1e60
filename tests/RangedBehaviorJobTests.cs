/*
 * Runs each ranged-weapon example setup through a Run and checks the log it produces. Most tests
 * step the game, pick out logged attack lines by their text, read the bracketed timestamp at the
 * start of each line, and compare gaps, counts and fields with the expected behaviour. Some tests
 * first edit the setup JSON through Run.Fields to switch a feature on or change a value. A few
 * read live scene objects or ECS entities directly. Each Run sits in a using statement, so the
 * console is restored before the next run starts.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using NORDEVEX;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using Xunit;

/// <summary>The ranged jobs with their behaviours and weapon controllers, each through its example setup, and their rules.</summary>
public class RangedBehaviorJobTests
{
    /// <summary>
    /// Reads the timestamp from a log line of the form "[t] ...": the text between the first
    /// character and the first ']', parsed with invariant culture, so "[0.12] hit" gives 0.12. A
    /// line without that prefix throws.
    /// </summary>
    private static float T(string line) => float.Parse(line.Substring(1, line.IndexOf(']') - 1), CultureInfo.InvariantCulture);

    /// <summary>
    /// Every logged attack component counts as one shot, and the text "AttackComponent{" is the
    /// marker for it.
    /// </summary>
    private static string[] Shots(Run run) => run.Lines.Where(l => l.Contains("AttackComponent{")).ToArray();

    private static string[] Matching(Run run, string text) => run.Lines.Where(l => l.Contains(text)).ToArray();

    /// <summary>
    /// Returns what sits in the parentheses right after name, so "startPosition=(1.00, 1.20, 4.00)"
    /// with name "startPosition=" gives "1.00, 1.20, 4.00". Name goes into the regex unescaped.
    /// </summary>
    private static string Field(string line, string name) => Regex.Match(line, name + @"\(([^)]*)\)").Groups[1].Value;

    /// <summary>
    /// Advances in 0.02 s frames and tests the condition before each step, so a condition that
    /// already holds costs no frames. The frames spent show up in the timestamps that later
    /// assertions compare.
    /// </summary>
    private static void StepUntil(Run run, Func<bool> done)
    {
        while (!done())
        {
            run.Seconds(0.02f);
        }
    }

    // Run reads setups without comment handling; the holster setup carries a comment, so it is loaded from a stripped copy.
    [Fact]
    public void Job02_BurstShotsAtIntervalWhileModelBlendsOutOfAndBackIntoTheSlot()
    {
        using var run = new Run("burst");
        // Two frames let the weapon objects exist before they are looked up by item id.
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(201);
        var model = weapon.RangedWeaponController.transform;
        // The slot position is read once, before the weapon moves, and serves as the fixed
        // reference for the whole blend.
        var slot = Run.One<Hero>().transform.Find("Slot0").position;
        // The model stays hidden until the weapon acts, so waiting for it to show marks the start
        // of the sequence.
        StepUntil(run, () => model.gameObject.activeSelf);
        var distances = new System.Collections.Generic.List<float>();
        // Sampling once per frame while the model is visible records the whole out-and-back path.
        // The loop ends when the model hides again.
        while (model.gameObject.activeSelf)
        {
            distances.Add(Vector3.Distance(model.position, slot));
            run.Seconds(0.02f);
        }
        // The model starts near the slot (under 0.3), travels more than 1.3 away, and ends back
        // within 0.05.
        Assert.True(distances[0] < 0.3f && distances[distances.Count - 1] < 0.05f && distances.Max() > 1.3f);
        var times = Shots(run).Select(T).ToArray();
        Assert.Equal(5, times.Length);
        // Zip pairs each time with the next, giving four gaps for five shots, and each gap must be
        // 0.08 s to three decimals.
        Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), gap => Assert.Equal(0.08f, gap, 3));
        Assert.Equal(5, weapon.ProjectileShootCounter);
    }

    [Fact]
    public void Job23_LoopingControllerTakesBarrelsInTurnAndHoldsAttackWhileShotsKeepComing()
    {
        using var run = new Run("burst");
        run.Seconds(1.2f);
        // Start positions identify the barrel each shot left from.
        var starts = Shots(run).Select(l => Field(l, "startPosition=")).ToArray();
        // Three distinct starts among the first three shots, with shots four and five repeating
        // the first two, show the barrels cycle in a fixed order of three.
        Assert.Equal(3, starts.Take(3).Distinct().Count());
        Assert.Equal(starts.Take(2), starts.Skip(3).Take(2));
        // Keeps only the text after "GatlingModel(Clone): ", so just the parameter change, such as
        // "Attack = true", is compared.
        var attack = Matching(run, "GatlingModel(Clone): Attack").Select(l => l.Substring(l.IndexOf(':') + 2)).ToArray();
        Assert.Equal(new[] { "Attack = true", "Attack2 = trigger", "Attack = false" }, attack);
        // The Attack flag stays on for about 0.6 s, between 0.58 and 0.64 s, from being set to
        // being cleared.
        Assert.InRange(T(Matching(run, "Attack = false")[0]) - T(Matching(run, "Attack = true")[0]), 0.58f, 0.64f);

        // With inactiveDelayTime raised to 1.5, Attack is set once and never cleared over 3 s,
        // while Attack2 is triggered three times.
        using var held = new Run("burst", j => Run.Fields(j, "GatlingModel", "LoopingRangedWeaponController")["inactiveDelayTime"] = 1.5);
        held.Seconds(3f);
        Assert.Equal(1, held.Count("Attack = true"));
        Assert.Equal(0, held.Count("Attack = false"));
        Assert.Equal(3, held.Count("Attack2 = trigger"));
    }

    [Fact]
    public void Job03_ThrownWeaponFliesAsTheSpinningProjectile()
    {
        using var run = new Run("thrown");
        run.Seconds(1.2f);
        var shot = Assert.Single(Shots(run));
        // These strings must appear verbatim in the single shot's log line: its spin, collider
        // box, scale and rotation.
        Assert.Contains("SpinningComponent{angle=3.142, axis=(-0.80, 0.00, -0.60), speed=720}", shot);
        Assert.Contains("box (0.50, 0.10, 0.70)", shot);
        Assert.Contains("scale(1.50, 1.50, 1.50)", shot);
        Assert.Contains("Rotation{Value=euler(90, 323, 0)}", shot);
        // The one thrown projectile is logged hitting twice.
        Assert.Equal(2, run.Count("hit: attack entity"));
        var weapon = Run.Weapon<StandardRangedWeapon>(301);
        // The hand model stays hidden after the throw, and the weapon counts a single attack.
        Assert.False(weapon.RangedWeaponController.gameObject.activeSelf);
        Assert.Equal(1, weapon.AttackCount);
    }

    [Fact]
    public void Job04_HolsteredWeaponWaitsForAnEnemyInRangeThenStaysOutAndReaims()
    {
        using var run = new Run("holster");
        // Through the first 1.2 s no shot is logged and the model stays hidden.
        run.Seconds(1.2f);
        var weapon = Run.Weapon<StandardRangedWeapon>(401);
        var model = weapon.RangedWeaponController.gameObject;
        Assert.Empty(Shots(run));
        Assert.False(model.activeSelf);
        StepUntil(run, () => Shots(run).Length == 1);
        // After the first shot and the end of the action, another 0.1 s shows the model is not put
        // away again. It stays active under Anchor0 and keeps a live aim target.
        StepUntil(run, () => !weapon.IsInAction);
        run.Seconds(0.1f);
        Assert.True(model.activeSelf);
        Assert.Equal("Anchor0", model.transform.parent.name);
        Assert.True(weapon.HasAimLiveTarget);
        // The staff reports NOT_READY exactly once across the run.
        Assert.Equal(1, run.Count("weapon Staff NOT_READY"));
    }

    [Fact]
    public void Job05_ProcOnHitExtraShotDoesNotChainAndHomingTakesANewTarget()
    {
        using var run = new Run("holster");
        // Stops on the frame the first hit is logged.
        StepUntil(run, () => run.Count("hit:") == 1);
        // The hit line gives the projectile's entity index and the struck enemy's index.
        var hit = Regex.Match(run.Lines.Last(l => l.Contains("hit:")), @"entity (\d+) on enemy (\d+)");
        run.Seconds(0.02f);
        var shot = Run.With<ProjectileComponent>().Single(e => e.Index == int.Parse(hit.Groups[1].Value));
        var projectile = Run.Entities.GetComponentData<ProjectileComponent>(shot);
        // enProc holds the enemy the proc fired on. Homing must then point at a different entity,
        // and that entity must not be null.
        var enemy = Run.Entities.GetComponentData<AttackComponent>(shot).enProc;
        Assert.Equal(int.Parse(hit.Groups[2].Value), enemy.Index);
        Assert.True(projectile.targetEntity != enemy && projectile.targetEntity != Entity.Null);
        // Subtracting Time.time runs the game up to 3 s in total, not 3 s more.
        run.Seconds(3f - Time.time);
        // Shots flagged cantDoMainProcEventHandler are the proc's extra shots. Exactly two exist,
        // each a discard attack tied to the first hit enemy, and the regular shots also stay at
        // two, so the extras do not proc again.
        var extra = Shots(run).Where(l => l.Contains("cantDoMainProcEventHandler=True")).ToArray();
        Assert.Equal(2, extra.Length);
        Assert.All(extra, l => Assert.Contains("useDiscardAtk=True, enProc=entity " + enemy.Index, l));
        Assert.Equal(2, Shots(run).Length - extra.Length);
    }

    [Fact]
    public void Job24_StaffRotatesAlongItsAppearAndDisappearCurves()
    {
        using var run = new Run("holster");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(401);
        // Pivot is the child that the appear and disappear curves rotate.
        var pivot = weapon.RangedWeaponController.transform.Find("Pivot");
        StepUntil(run, () => Shots(run).Length == 1);
        // At the first shot the pivot sits at -15 degrees about x, within one degree. When the
        // action ends it has reached -75.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(-15, 0, 0), pivot.localRotation), 1);
        StepUntil(run, () => !weapon.IsInAction);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(-75, 0, 0), pivot.localRotation), 1);
    }

    [Fact]
    public void Job14_CannonExplodesOnEachHitAndNotAgainAtTheEndOfItsRange()
    {
        using var run = new Run("cannon");
        run.Seconds(1.1f);
        var lines = run.Lines;
        // The explosion must be the very next log line after the first hit, logged at the impact
        // point.
        var hit = Array.FindIndex(lines, l => l.Contains("hit: attack entity"));
        Assert.Contains("effect Explosion at (0.06, 1.50, 4.50)", lines[hit + 1]);
        // No clean-distance event is logged for item 201, so reaching the end of range adds no
        // second explosion.
        Assert.Equal(0, run.Count("clean distance: item 201"));
        var explosions = Shots(run).Where(l => l.Contains("ExplosionAttack")).ToArray();
        // Exactly one explosion attack is expected, carrying damage 10, a lifetime and a cylinder
        // of radius 1.5.
        Assert.Matches(@"damage=10,.*LifeTimeComponent\{.*cylinder r=1.5", Assert.Single(explosions));
        Assert.Equal(1, run.Count("sound CannonBoom"));
        // By 1.1 s every LifeTimeComponent entity is gone.
        Assert.Empty(Run.With<LifeTimeComponent>());
    }

    [Fact]
    public void Job22_AdvancedCrossbowPlaysReloadAsTheDisappearTween()
    {
        using var run = new Run("cannon");
        run.Seconds(1.2f);
        // These steps are expected in this time order, and Single requires each one to be logged
        // exactly once.
        var order = new[] { "Multiplier = 1.333", "feedback ResetFeedback", "Attack = trigger", "feedback AttackFeedback", "Reload = trigger", "sound CannonReload", "feedback ReadyFeedback", "Idle = trigger" };
        var lines = order.Select(o => run.Lines.Single(l => l.Contains(o))).ToArray();
        // Comparing the times with their sorted copy checks they never go backwards. Equal times
        // are allowed.
        Assert.Equal(lines.Select(T).OrderBy(t => t), lines.Select(T));
        // Index 4 is the reload trigger, 2 the attack, 6 the ready feedback and 7 idle. Reload
        // follows attack by 0.06 to 0.12 s, ready comes 0.16 to 0.2 s after reload, and idle comes
        // 0.6 s after it.
        var reload = T(lines[4]);
        Assert.InRange(reload - T(lines[2]), 0.06f, 0.12f);
        Assert.Equal(0.6f, T(lines[7]) - reload, 2);
        Assert.InRange(T(lines[6]) - reload, 0.16f, 0.2f);
    }

    [Fact]
    public void Job15_KnightOpenerExplodesAfterAPierceAndAtTheDangerMarker()
    {
        using var run = new Run("knight");
        run.Seconds(1.6f);
        // The pierce blast follows the first hit by 0.14 s.
        var hit = T(run.Lines.First(l => l.Contains("hit: attack entity")));
        var pierce = Matching(run, "effect PierceBlast").Single();
        Assert.Equal(hit + 0.14f, T(pierce), 3);
        // The marker blast comes one 0.02 s frame after the Danger status ends, and it is placed
        // at (0, 0, 5).
        var ended = T(Matching(run, "status Danger ended").Single());
        var marker = Matching(run, "effect MarkerBlast").Single();
        Assert.Equal(ended + 0.02f, T(marker), 3);
        Assert.Contains("at (0.00, 0.00, 5.00)", marker);
        // Both blasts are explosion attacks with damage 8, force 1 and a passthrough count of
        // 10000.
        var blasts = Shots(run).Where(l => l.Contains("impactType=ExplosionAttack")).ToArray();
        Assert.Equal(2, blasts.Length);
        Assert.All(blasts, l => Assert.Contains("damage=8, force=1", l));
        Assert.All(blasts, l => Assert.Contains("passthroughCount=10000", l));
    }

    [Fact]
    public void Job16_SplitShotFansSubArrowsAroundTheHitAfterADelay()
    {
        using var run = new Run("splitshot");
        run.Seconds(1.2f);
        var burst = Matching(run, "effect SplitBurstFx").Single();
        var hit = T(run.Lines.First(l => l.Contains("hit: attack entity")));
        Assert.Equal(hit, T(burst));
        // The burst effect's "at (x, y, z)" gives the centre the sub-arrows spread from.
        var center = Field(burst, "at ").Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        var subs = Shots(run).Where(l => l.Contains("enProc=entity")).ToArray();
        Assert.Equal(4, subs.Length);
        // Each of the four sub-arrows is logged 0.1 s after the hit, with damage 6 and speed 10.5.
        // Each starts 0.8 from the centre on the ground plane (x and z only) and at height 1.2.
        Assert.All(subs, l =>
        {
            Assert.Equal(hit + 0.1f, T(l), 3);
            Assert.Matches(@"damage=6,.*useDiscardAtk=True, enProc=entity 0,.*speed=10.5", l);
            var start = Field(l, "startPosition=").Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(0.8f, new Vector2(start[0] - center[0], start[2] - center[2]).magnitude, 1);
            Assert.Equal(1.2f, start[1]);
        });
        Assert.Equal(1, run.Count("sound SplitArrows"));
    }

    [Fact]
    public void Job18_CrossvolverLastShotIsBuffedThenReloads()
    {
        using var run = new Run("crossvolver");
        run.Seconds(1.1f);
        var shots = Shots(run);
        // The first two shots are plain: damage 8, crit chance 0.1 and a sphere collider. The
        // third doubles damage to 16, pierces three, always crits and uses a box collider.
        Assert.Equal(3, shots.Length);
        Assert.All(shots.Take(2), l => Assert.Matches(@"damage=8, force=1, passthroughCount=1, critChance=0.1.*cleanDistance=8,.*sphere", l));
        Assert.Matches(@"damage=16, force=1, impactType=Pierce, alwayPassthrough=True, passthroughCount=3, critChance=1,.*cleanDistance=10,.*box \(0.30, 0.30, 0.90\)", shots[2]);
        Assert.Equal(1, run.Count("sound LastShot"));
        // Feedback names follow "feedback " (9 characters), and the last pair switches to the Last
        // variants.
        Assert.Equal(new[] { "Anticipate", "Attack", "Anticipate", "Attack", "LastAnticipate", "LastAttack" },
            Matching(run, "feedback").Select(l => l.Substring(l.IndexOf("feedback") + 9)));
        var reload = Matching(run, "Reload = trigger").Single();
        // The reload starts after the third shot, at the same timestamp as its sound.
        Assert.True(T(reload) > T(shots[2]));
        Assert.Equal(T(reload), T(Matching(run, "sound Reloading").Single()));
    }

    [Fact]
    public void Job21_RangedControllerStringTriggersSplineAppearTimerAndFeedbacks()
    {
        // With Attack2 enabled, the triggers alternate Attack, Attack2, Attack over 3 s. Reset
        // triggers are left out of the comparison.
        using (var run = new Run("crossbow", j => Run.Fields(j, "CrossbowModel", "RangedWeaponController")["enableAttack2Trigger"] = true))
        {
            run.Seconds(3f);
            Assert.Equal(new[] { "Attack", "Attack2", "Attack" }, Matching(run, "= trigger").Where(l => !l.Contains("Reset")).Select(l => Regex.Match(l, @"(\w+) = trigger").Groups[1].Value));
            Assert.Equal(3, run.Count("feedback AnticipateFeedback"));
            Assert.Equal(3, run.Count("feedback AttackFeedback"));
        }
        // With a 0.3 s appear duration, the shot follows the anticipate feedback by roughly that
        // time.
        using (var run = new Run("crossbow", j =>
        {
            Run.Fields(j, "CrossbowModel", "RangedWeaponController")["enableAppearDuration"] = true;
            Run.Fields(j, "CrossbowModel", "RangedWeaponController")["appearDuration"] = 0.3;
        }))
        {
            run.Seconds(1f);
            Assert.InRange(T(Shots(run)[0]) - T(Matching(run, "AnticipateFeedback")[0]), 0.26f, 0.32f);
        }
        // Adds a two-point spline to the model and a String child that follows it, then hands that
        // follower to the controller with spline animation on.
        using (var run = new Run("crossbow", j =>
        {
            var model = j["prefabs"].AsArray().First(p => (string)p["name"] == "CrossbowModel");
            model["components"].AsArray().Add(JsonNode.Parse("{\"type\":\"Dreamteck.Splines.SplineComputer\",\"fields\":{\"points\":[{\"position\":[0,0,0]},{\"position\":[0,0,-0.3]}]}}"));
            model["children"].AsArray().Add(JsonNode.Parse("{\"name\":\"String\",\"components\":[{\"type\":\"Dreamteck.Splines.SplineFollower\",\"fields\":{\"spline\":\"@CrossbowModel\"}}]}"));
            Run.Fields(j, "CrossbowModel", "RangedWeaponController")["enableSplineAnimation"] = true;
            Run.Fields(j, "CrossbowModel", "RangedWeaponController")["splineFollower"] = "@CrossbowModel/String";
        }))
        {
            run.Seconds(0.04f);
            var model = Run.Weapon<StandardRangedWeapon>(101).RangedWeaponController.transform;
            var follower = model.Find("String");
            StepUntil(run, () => Shots(run).Length == 1);
            // The shot comes 0.08 to 0.12 s after the first Reset trigger. At that moment the
            // string is hidden and sits at the spline's second point, (0, 0, -0.3) in model space.
            Assert.InRange(T(Shots(run)[0]) - T(Matching(run, "Reset = trigger")[0]), 0.08f, 0.12f);
            Assert.False(follower.gameObject.activeSelf);
            Assert.Equal(0f, Vector3.Distance(model.TransformPoint(new Vector3(0, 0, -0.3f)), follower.position), 2);
            // By the second Reset trigger the string is shown again.
            StepUntil(run, () => run.Count("Reset = trigger") == 2);
            Assert.True(follower.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ReloadCycleBuffsEveryNthShotAndBlocksFiringForTheSecondaryAttackSpeed()
    {
        // With reloadPerShots 2, every second shot (index 1, 3, 5 …) is the buffed one, marked by
        // critChance=1.
        using var run = new Run("crossvolver", j => Run.Fields(j, "CrossvolverWeapon", "ReloadBehavior")["reloadPerShots"] = 2);
        run.Seconds(4f);
        var shots = Shots(run);
        var buffed = shots.Select(l => l.Contains("critChance=1,")).ToArray();
        Assert.Equal(Enumerable.Range(0, shots.Length).Select(i => i % 2 == 1), buffed);
        // A gap after a buffed shot covers the reload and lasts 1 to 1.1 s. Other gaps last 0.35
        // to 0.4 s.
        for (var i = 0; i + 1 < shots.Length; i++)
        {
            var gap = T(shots[i + 1]) - T(shots[i]);
            Assert.InRange(gap, buffed[i] ? 1f : 0.35f, buffed[i] ? 1.1f : 0.4f);
        }
        // There is one reload trigger per buffed shot, and at least six shots in 4 s, so the
        // pattern repeats at least three times.
        Assert.Equal(buffed.Count(b => b), run.Count("Reload = trigger"));
        Assert.True(shots.Length >= 6);
    }

    [Fact]
    public void KnightDangerStopOneFrameAfterAPierceReplacesItsExplosionWithTheMarkerOne()
    {
        // With a Danger duration of one 0.02 s frame, no pierce blast appears and only the marker
        // explodes. With 0.06, one pierce blast is kept, giving two explosions.
        foreach (var (duration, pierceBlasts) in new[] { (0.02, 0), (0.06, 1) })
        {
            // The path reaches the duration of the first proc value in the knight weapon's proc
            // configuration.
            using var run = new Run("knight", j => Run.Fields(j, "KnightWeapon", "StandardRangedWeapon")["procConfiguration"]["procValues"][0]["duration"] = duration);
            run.Seconds(1.4f);
            Assert.Equal(pierceBlasts, run.Count("effect PierceBlast"));
            Assert.Equal(1, run.Count("effect MarkerBlast"));
            Assert.Equal(1 + pierceBlasts, Shots(run).Count(l => l.Contains("ExplosionAttack")));
        }
    }

    [Fact]
    public void LoopingBarrelOrderAndRotationModifierEasing()
    {
        using var run = new Run("burst");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(201);
        var controller = (LoopingRangedWeaponController)weapon.RangedWeaponController;
        // Each read of ProjectileMountingTransform moves to the next barrel, so four reads give
        // Barrel1, Barrel2, Barrel0, Barrel1. Any extra read elsewhere shifts this order.
        Assert.Equal(new[] { "Barrel1", "Barrel2", "Barrel0", "Barrel1" }, Enumerable.Range(0, 4).Select(_ => controller.ProjectileMountingTransform.name));
        // RotationModifier also changes on each read: it rises by 0.007 per read, and after 0.3 s
        // the reads fall back to 0.007 and then to 0.
        Assert.Equal(0.007f, weapon.RotationModifier, 4);
        Assert.Equal(0.014f, weapon.RotationModifier, 4);
        run.Seconds(0.3f);
        Assert.Equal(0.007f, weapon.RotationModifier, 4);
        Assert.Equal(0f, weapon.RotationModifier);

        // With a single mounting transform, every read returns Barrel2.
        using var single = new Run("burst", j => Run.Fields(j, "GatlingModel", "LoopingRangedWeaponController")["projectileMountingTransforms"] = new JsonArray("@GatlingModel/Barrel2"));
        single.Seconds(0.04f);
        controller = (LoopingRangedWeaponController)Run.Weapon<StandardRangedWeapon>(201).RangedWeaponController;
        Assert.Equal(new[] { "Barrel2", "Barrel2" }, Enumerable.Range(0, 2).Select(_ => controller.ProjectileMountingTransform.name));
    }

    [Fact]
    public void ScatterSpreadsEvenlyOverTheArcOrRandomlyWithTheFirstStraight()
    {
        // The three cases are: an even spread over a fixed arc, an even spread with the arc set by
        // amount, and a random spread.
        foreach (var (evenly, byAmount) in new[] { (true, false), (true, true), (false, false) })
        {
            using var run = new Run("crossbow", j =>
            {
                var weapon = Run.Fields(j, "CrossbowWeapon", "StandardRangedWeapon");
                weapon["enableScatterShot"] = true;
                weapon["shotsPerAttack"] = 3;
                weapon["scatterShotConfiguration"] = new JsonObject { ["arc"] = 40, ["distributeEvenly"] = evenly, ["arcBasedOnAmount"] = byAmount, ["arcByAmount"] = 20 };
            });
            StepUntil(run, () => Shots(run).Length == 3);
            var projectiles = Run.With<ProjectileComponent>().Select(e => Run.Entities.GetComponentData<ProjectileComponent>(e)).ToArray();
            // The first projectile's aim line, flattened, is the reference direction for all yaw
            // angles.
            var aim = ((Vector3)projectiles[0].targetPosition - (Vector3)projectiles[0].startPosition).ToPinnedY();
            // Yaw is each projectile's heading minus the aim's, in degrees, taken from atan2 of x
            // over z.
            var yaws = projectiles.Select(p => (float)((Math.Atan2(p.direction.x, p.direction.z) - Math.Atan2(aim.x, aim.z)) * 180 / Math.PI)).ToArray();
            if (evenly)
            {
                // An even spread places three shots at both ends and the centre. Arc 40 gives -20,
                // 0, 20; the by-amount case expects arc 60, giving -30, 0, 30.
                var arc = byAmount ? 60f : 40f;
                Assert.Equal(new[] { -arc / 2, 0, arc / 2 }, yaws.OrderBy(y => y).Select(y => (float)Math.Round(y)));
            }
            else
            {
                // A random spread keeps the first shot straight and every shot within ±40, with
                // the other two more than half a degree apart.
                Assert.Equal(0f, yaws[0], 1);
                Assert.All(yaws, y => Assert.InRange(y, -40f, 40f));
                Assert.True(Math.Abs(yaws[1] - yaws[2]) > 0.5f);
            }
        }
    }

    [Fact]
    public void CleanDistanceExplodesOnlyForItsOwnItemAndWhenEnabled()
    {
        // Only item 201 with explodeOnCleanDistance on gives an explosion. Item 999, and 201 with
        // the flag off, log the clean distance but explode nothing.
        foreach (var (item, enabled, explosions) in new[] { (999, true, 0), (201, true, 1), (201, false, 0) })
        {
            using var run = new Run("cannon", j => Run.Fields(j, "CannonWeapon", "OnImpactBehavior")["explodeOnCleanDistance"] = enabled);
            run.Seconds(0.04f);
            // A hand-built projectile moving at 10 along x with a clean distance of 0.1 passes
            // that distance within the next 0.1 s.
            var entity = Run.Entities.CreateEntity();
            Run.Entities.AddComponentData(entity, new Translation { Value = new Unity.Mathematics.float3(5, 1, 0) });
            Run.Entities.AddComponentData(entity, new AttackComponent { itemInstanceID = item });
            Run.Entities.AddComponentData(entity, new ProjectileComponent { direction = new Unity.Mathematics.float3(1, 0, 0), speed = 10, changeCleanDistance = true, cleanDistance = 0.1f });
            run.Seconds(0.1f);
            Assert.Equal(1, run.Count("clean distance: item " + item));
            Assert.Equal(explosions, run.Count("effect Explosion"));
        }
    }
}
