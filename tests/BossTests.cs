/*
 * Tests the two boss floors by loading each scene, walking the player into the boss's hall and
 * waiting for the boss to land a hit. It then deals half and then lethal damage through the boss's
 * mob, checking the health bar fill, the stats panel, the stairs object and the floor's kill
 * counter in FileBasedPrefs. The second test puts Pumpkin Head on the player's side and fires its
 * crossbow event at him, checking that the player's HP never drops. Both tests end by requiring
 * that EngineHost logged no errors.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

// The Butcher and Pumpkin Head arenas (J26; the Ghost's is in ItemsAndMobsTests).
public class BossTests : GameTest
{
    readonly ITestOutputHelper output;
    public BossTests(ITestOutputHelper o) { output = o; }

    [Theory]
    [InlineData("floor_prisonBoss", "prisonBoss")]
    [InlineData("floor_waterDungBoss", "waterDungBoss")]
    public void J26_FightStartsInTheHall_BossHitsThePlayer_DamageShowsOnThePanel_DeathOpensTheStairs(string scene, string counterKey)
    {
        // Seeds UnityEngine.Random with 1, so each run draws the same sequence of random numbers.
        Random.InitState(1);
        Host.RegisterAll();
        SceneManager.LoadScene(scene);
        Frames(50);
        BossAI boss = Object.FindObjectOfType<BossAI>();
        Character player = GameManager.Instance.Player_Mine();
        // Read before the fight: the first object the boss turns on at its death, which the test
        // treats as the stairs and expects hidden until then.
        GameObject stairs = boss.enableOnDeath[0];
        Assert.False(boss.FightStarted);

        // The player walks up to the boss and crosses the hall's trigger.
        WalkAround(player.transform, boss.transform.position);
        Assert.True(boss.FightStarted);
        // Steps one frame at a time, for at most 500 frames, and stops at the first frame where
        // the player's HP is below its maximum.
        for (int i = 0; i < 500 && player.HP_cur == player.HP_max; i++)
            Frames(1);
        Assert.True(player.HP_cur < player.HP_max);

        // Half of max HP, so the bar should read about half. For example, a boss with HP_max 200
        // is left with 100, which should give a fill near 0.5 inside the 0.4..0.6 window.
        boss.mob.SetDamage(boss.mob.HP_max / 2f, 1f, false, null, false, false, null, null, true);
        Frames(2);
        Assert.InRange(boss.hpBar.fillAmount, 0.4f, 0.6f);
        Assert.True(boss.statsPanel.activeSelf);
        Assert.False(stairs.activeSelf);

        // Ten times max HP is more than any health the boss can have left, so this kills it. The
        // counter key then reads 1, where 0 is the default for a key never set.
        boss.mob.SetDamage(boss.mob.HP_max * 10f, 1f, false, null, false, false, null, null, true);
        Frames(2);
        Assert.True(stairs.activeSelf);
        Assert.False(boss.statsPanel.activeSelf);
        Assert.Equal(1, FileBasedPrefs.GetInt(counterKey, 0));
        // Writes each logged error to the test output before the assertion, so a failing run shows
        // what was logged.
        foreach (string e in EngineHost.Errors) output.WriteLine(e);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void J26_APumpkinHeadOnThePlayersSide_ShootsPastHim()
    {
        Host.RegisterAll();
        SceneManager.LoadScene("floor_waterDungBoss");
        Frames(50);
        BossAI_M_PumpkinHead boss = Object.FindObjectOfType<BossAI_M_PumpkinHead>();
        Character player = GameManager.Instance.Player_Mine();
        boss.mob.faction = player.faction;
        // Its crossbow's bolt flies through the player.
        boss.crossbowInHand.transform.position = player.transform.position + new Vector3(-2f, 0);
        boss.crossbowInHand.transform.rotation = Quaternion.identity;
        float hp = player.HP_cur;
        // Fires the crossbow event directly, without waiting for the boss to choose an attack.
        boss.ArchEvent();
        // For 60 frames the player's HP must never go below its value before the shot; a rise is
        // allowed.
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            Assert.True(player.HP_cur >= hp);
        }
        Assert.Empty(EngineHost.Errors);
    }
}
