/*
 * Runs the crossbow setup and checks its shots and its aiming calls. The first test counts logged
 * attacks for item 101 and compares them with the weapon's attack count, hits, sounds and effects.
 * The second calls the aiming and gold-bonus members directly on the live weapon.
 */
using System.Linq;
using NORDEVEX;
using UnityEngine;
using Xunit;

/// <summary>The ranged weapon jobs, each through its example setup.</summary>
public class RangedJobTests
{
    [Fact]
    public void Job01_CrossbowFiresAtTheNearestEnemyOnEachCooldown()
    {
        using var run = new Run("crossbow");
        run.Seconds(3f);
        var weapon = Run.Weapon<StandardRangedWeapon>(101);
        // Only attack lines carrying item id 101 count as this crossbow's shots.
        var shots = run.Lines.Where(l => l.Contains("attack entity") && l.Contains("itemInstanceID=101")).ToArray();
        Assert.True(shots.Length >= 3);
        Assert.Equal(shots.Length, weapon.AttackCount);
        Assert.All(shots, l => Assert.Contains("damage=20.4,", l));
        // Hits may number one fewer than shots.
        Assert.True(run.Count("hit: attack entity") >= shots.Length - 1);
        Assert.True(run.Count("sound CrossbowShot") >= shots.Length);
        Assert.True(run.Count("effect MuzzleFlash") >= shots.Length);
    }

    [Fact]
    public void Job11_AimingAndAnchoringCalls()
    {
        using var run = new Run("crossbow");
        run.Seconds(0.04f);
        var weapon = Run.Weapon<StandardRangedWeapon>(101);
        var model = weapon.RangedWeaponController.transform;
        // Resetting the rotation gives a known start for the one-frame turn.
        model.rotation = Quaternion.identity;
        weapon.AimAt(model.position + new Vector3(10, 3, 0));
        // One frame of aimSpeed 30 at 0.02 s covers 60 % of the 90 degree turn, on the ground plane.
        Assert.Equal(54f, Quaternion.Angle(Quaternion.identity, model.rotation), 1);
        Assert.Equal(0f, model.eulerAngles.x, 1);
        Assert.False(weapon.HasAimLiveTarget);
        Assert.Null(weapon.CustomSpeedSimulation(2f));
        Assert.Equal(1f, weapon.RotationModifier);
        Assert.False(weapon.KillTrack);
        // Two gold kill bonuses of 5 and 10 switch KillTrack on and together are expected to give
        // 0.15.
        weapon.InstancedItem.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.ITEM_STAT_ID_GOLD_DROP_KILL_BONUS, value = 5 });
        weapon.InstancedItem.PowerUps.Add(new ItemPowerUp { itemStatID = ItemStatID.ITEM_STAT_ID_GOLD_DROP_KILL_BONUS, value = 10 });
        Assert.True(weapon.KillTrack);
        Assert.Equal(0.15f, weapon.ChanceDropMoreGoldWhenKill(), 4);
    }
}
