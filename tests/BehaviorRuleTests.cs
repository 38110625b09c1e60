/*
 * Tests two rules directly: which attack hooks a behaviour component reports as defined, and how
 * DelayActionKey compares and hashes. The key test needs no run.
 */
using NORDEVEX;
using Unity.Entities;
using UnityEngine;
using Xunit;

/// <summary>The behaviour hook scan and the delayed-action key the behaviours rest on.</summary>
public class BehaviorRuleTests
{
    [Fact]
    public void BehaviorScanCountsMethodsDeclaredOnTheRuntimeTypeOnly()
    {
        using var run = new Run("crossbow");
        var knight = new GameObject("Knight").AddComponent<KnightOpenerBehavior>();
        var impact = new GameObject("Impact").AddComponent<OnImpactBehavior>();
        // The answers follow from the rule in the test's name, so the two behaviour types give
        // opposite answers for PostProcessProjectileComponent.
        Assert.True(knight.IsBehaviorDefined(AttackBehaviorID.ProcOnHit));
        Assert.True(knight.IsBehaviorDefined(AttackBehaviorID.PostProcessAttackComponent));
        Assert.False(knight.IsBehaviorDefined(AttackBehaviorID.PostProcessProjectileComponent));
        Assert.True(impact.IsBehaviorDefined(AttackBehaviorID.PostProcessProjectileComponent));
        Assert.False(impact.IsBehaviorDefined(AttackBehaviorID.CanActivate));
    }

    [Fact]
    public void DelayActionKeysMatchOnEntityAndFrame()
    {
        var entity = new Entity { Index = 4, Version = 1 };
        var key = new DelayActionKey(entity, 10);
        Assert.True(key == new DelayActionKey(entity, 10));
        // Equal keys must share a hash code to work as Dictionary keys; a different frame, or only
        // a different entity Version, makes keys unequal.
        Assert.Equal(key.GetHashCode(), new DelayActionKey(entity, 10).GetHashCode());
        Assert.True(key != new DelayActionKey(entity, 11));
        Assert.True(key != new DelayActionKey(new Entity { Index = 4, Version = 2 }, 10));
    }
}
