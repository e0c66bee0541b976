using UnityEngine;
using Xunit;

// The level and the stand-in's player loop are one scene shared by all tests: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the game, each run through the example's level.</summary>
public class JobTests
{
    static Level Start()
    {
        Level level = Level.Build();
        level.Run(1f);
        PlayerLoop.sounds.Clear();
        return level;
    }

    [Fact]
    public void Die_a_car_hitting_the_player_ragdolls_him_with_its_message()
    {
        Level level = Start();
        int deaths = settingsManager.deathCount;
        Rigidbody hips = level.anim.GetBoneTransform(HumanBodyBones.Hips).GetComponent<Rigidbody>();

        Physics.Contact(level.body, level.car.GetComponent<Collider>());
        level.Run(1.2f);

        Assert.True(level.player.Dead);
        Assert.False(level.anim.enabled);
        Assert.False(hips.isKinematic);
        Assert.Equal("Don't try to wrestle a car", level.screenText.text);
        Assert.Equal(1f, level.screenText.color.a);
        Assert.Equal(deaths + 1, settingsManager.deathCount);
        Assert.Contains("death", PlayerLoop.sounds);
        Assert.True(level.depthOfField.enabled.value);
        Assert.True(level.depthOfField.focusDistance.value < 3f);
    }
}
