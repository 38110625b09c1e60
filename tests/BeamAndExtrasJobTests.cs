/*
 * Checks ranged weapon attacks end to end. Each test starts a named setup in a Run and advances it
 * by Seconds or ToEnd. It then searches the text lines the run logged for attack, hit, effect and
 * status entries. TimeOf reads the time printed at the start of a line, so the gap between two
 * logged events can be compared with the delay the weapon should keep.
 */
using System.Globalization;
using System.Linq;
using NORDEVEX;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10, 12, 13, 17 and 25, and the repeater's part of job 1, through their setups.</summary>
public class BeamAndExtrasJobTests
{
    /// <summary>
    /// Takes the text between the first character and the first ']', so a line starting "[1.25]"
    /// gives 1.25; a line with no ']' gives a negative length and Substring throws.
    /// </summary>
    private static float TimeOf(string line) => float.Parse(line.Substring(1, line.IndexOf(']') - 1), CultureInfo.InvariantCulture);

    [Fact]
    public void Job01_RepeaterVolleyScatterBonusVolleyBouncesHomingAndSpin()
    {
        using var run = new Run("crossbow");
        run.Seconds(1.2f);
        var shots = run.Lines.Where(l => l.Contains("attack entity") && l.Contains("itemInstanceID=102")).ToArray();
        // A volley is every shot logged at the same time as the first; exact float equality works
        // because lines of one moment print the same time text, which parses to the same float.
        var volley = shots.Where(l => TimeOf(l) == TimeOf(shots[0])).ToArray();
        Assert.Equal(3, volley.Length);
        // The three shots of the first volley point 12 degrees apart in yaw, at 3, 15 and 27.
        Assert.Equal(new[] { "euler(0, 3, 0)", "euler(0, 15, 0)", "euler(0, 27, 0)" }, volley.Select(l => l.Split("Rotation{Value=")[1].Split('}')[0]));
        Assert.Equal(6, shots.Length);
        // Six shots in 1.2 s, with the fourth 0.1 s after the first, means a second volley of
        // three follows the first by 0.1 s; the last argument compares to three decimals.
        Assert.Equal(TimeOf(shots[0]) + 0.1f, TimeOf(shots[3]), 3);
        Assert.All(shots, l => Assert.Contains("bounces=2, homing=True, targetEntity=entity 0", l));
        Assert.All(shots, l => Assert.Contains("SpinningComponent{angle=3.142", l));
    }

    [Fact]
    public void Job10_OnHitExtrasInTheAttackComponents()
    {
        using var run = new Run("crossbow");
        run.ToEnd();
        var repeater = run.Lines.First(l => l.Contains("attack entity") && l.Contains("itemInstanceID=102"));
        Assert.Contains("extraLifeStealOnKill=2,", repeater);
        Assert.Contains("procData={statusEffectID=Burn, chance=0.5, duration=1, value=4}", repeater);
        Assert.Contains("procData2={statusEffectID=TakeMoreDmg, chance=0.4, duration=3, value=0.2}", repeater);
        Assert.Contains("chanceGiveItemOnHit=(0.08, 0.10), killTrack=True", repeater);
        // The TakeMoreDmg proc has chance 0.4, so the test asks only for at least one application
        // over the whole run.
        Assert.True(run.Count("status TakeMoreDmg on enemy") > 0);
        Assert.Contains("impactType=ExplosionAttack", run.Lines.First(l => l.Contains("attack entity") && l.Contains("itemInstanceID=101")));
    }

    [Fact]
    public void Job12_BeamToFullRangeWithADamageEntityAlongIt()
    {
        using var run = new Run("beam");
        run.ToEnd();
        var shot = run.Lines.First(l => l.Contains("attack entity"));
        Assert.Equal(2, run.Count("line Core: point 1 = (0.50, 1.20, 10.10)"));
        Assert.Contains("box (1.00, 2.00, 9.00)", shot);
        Assert.Contains("totalLifetime=0.5", shot);
        Assert.True(run.Count("on enemy 0") > 0 && run.Count("on enemy 1") > 0 && run.Count("on enemy 2") == 0);
        // The particles stop 0.32 s after the shot, while the emitter object lasts 0.5 s, the
        // totalLifetime in the shot's line.
        Assert.Equal(TimeOf(shot) + 0.32f, TimeOf(run.Lines.First(l => l.Contains("particles off"))), 3);
        Assert.Equal(TimeOf(shot) + 0.5f, TimeOf(run.Lines.First(l => l.Contains("BeamEmitter(Clone) gone"))), 3);
    }

    [Fact]
    public void Job13_Job25_BeamCastSnapsToTheFirstHitOrRunsToTheTarget()
    {
        using var run = new Run("beamcast");
        run.ToEnd();
        // One impact sits at the first hit on the way and another at a point with no hit before
        // it, the two cases in the test's name.
        Assert.Contains("effect LaserImpact at (0.50, 1.39, 4.00)", string.Join("\n", run.Lines));
        Assert.Contains("effect LaserImpact at (-3.00, 1.20, 5.00)", string.Join("\n", run.Lines));
        Assert.Contains("box (0.60, 2.00, 2.90)", run.Lines.First(l => l.Contains("attack entity")));
        Assert.True(run.Count("effect LaserMuzzle") >= 3);
        // At least three muzzle effects but a single BeamController, counted with inactive objects
        // included, means one beam object is expected to serve every shot.
        Assert.Single(Object.FindObjectsOfType<BeamController>(true));
        // Widths are parsed from the text after "width " in each Core width line; more than five
        // of them means the width was set many times over the run, not once.
        var widths = run.Lines.Where(l => l.Contains("line Core: width")).Select(l => float.Parse(l.Split("width ")[1], CultureInfo.InvariantCulture)).ToArray();
        Assert.True(widths.Length > 5);
        Assert.Contains(0f, widths);
        Assert.True(run.Count("_Fade = 0") > 0 && run.Count("_Fade = 1") > 0);
    }

    [Fact]
    public void Job17_PassthroughChangesImpactOnTheLastHitAndCarriesItsProc()
    {
        using var run = new Run("passthrough");
        run.ToEnd();
        var shot = run.Lines.First(l => l.Contains("attack entity"));
        // The shot carries both the changed impact for its last hit and the Bleeding proc, which
        // must later be applied to an enemy.
        Assert.Contains("secondImpact=ExplosionAttack, changeImpactOnLastHit=True", shot);
        Assert.Contains("changeLogicPassthrough=True", shot);
        Assert.Contains("procData={statusEffectID=Bleeding", shot);
        Assert.Contains("particleKeepTrail=DontKeepTrail", shot);
        Assert.True(run.Count("status Bleeding on enemy") > 0);
    }
}
