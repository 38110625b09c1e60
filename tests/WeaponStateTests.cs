/*
 * Runs the crossbow scenario through Run, sometimes editing its JSON setup first, advances
 * simulated seconds, then checks counted messages and the state of weapon 101.
 */
using System.Linq;
using NORDEVEX;
using UnityEngine;
using VContainer;
using Xunit;

/// <summary>Job 9: weapon state, through the crossbow setup.</summary>
public class WeaponStateTests
{
    [Fact]
    public void NoAttackWhileHeroDeadOrCombatNotReady()
    {
        // Each pair names a Hero field and a value that should block attacks; every pass builds
        // and disposes its own Run.
        foreach (var flag in new[] { ("isDead", true), ("combatReady", false) })
        {
            using var run = new Run("crossbow", j => Run.Fields(j, "Hero", "Hero")[flag.Item1] = flag.Item2);
            run.Seconds(3f);
            Assert.Equal(0, run.Count("attack entity"));
            Assert.Equal(0, Run.Weapon<StandardRangedWeapon>(101).AttackCount);
            // A dead hero freezes the weapon; combat not ready only blocks it, so its timer runs out.
            Assert.Equal(flag.Item1 == "isDead" ? 0 : 1, run.Count("weapon Crossbow READY"));
        }
    }

    [Fact]
    public void ReadinessReportedOnlyOnChangeWhileRetrying()
    {
        // Moves the enemy to (1, 0, 40), where the test expects repeated readiness feedback but no
        // attack.
        using var run = new Run("crossbow", j => j["objects"].AsArray().First(o => (string)o["name"] == "Enemy")["position"] = new System.Text.Json.Nodes.JsonArray(1, 0, 40));
        run.Seconds(3f);
        Assert.Equal(1, run.Count("weapon Crossbow READY"));
        Assert.True(run.Count("feedback ReadyFeedback") > 5);
        Assert.Equal(0, run.Count("attack entity"));
    }

    [Fact]
    public void ShutdownMidActionReleasesAnchorSequenceAndModel()
    {
        using var run = new Run("crossbow");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(101);
        // Polls in 0.02 second steps so shutdown lands mid-action.
        while (!weapon.IsInAction)
        {
            run.Seconds(0.02f);
        }
        // Kept before shutdown so its destruction can be checked.
        var model = weapon.RangedWeaponController.gameObject;
        weapon.DisableWeapon();
        run.Seconds(0.5f);
        Assert.True(weapon.IsShutdown);
        Assert.False(weapon.gameObject.activeSelf);
        Assert.False(weapon.IsInAction);
        // Unity's overloaded == treats a destroyed object as null.
        Assert.True(model == null);
        var other = new GameObject("Other");
        other.SetActive(false);
        // An inactive new weapon asked for an anchor after shutdown gets id 0.
        var anchor = CoreLifetimeScope.SharedContainer.Resolve<IAnchorProvider>().GetPersistentAnchor(other.AddComponent<StandardRangedWeapon>());
        Assert.Equal(0, anchor.id);

        weapon.DestroySelf();
        // Destruction shows only after time advances.
        run.Seconds(0.02f);
        Assert.True(weapon == null);
    }
}
