using UnityEngine;
using Xunit;

public class ClassAttackTests : GameTest
{
    // The speed, strength and special keys (mouse 0, 1, 2) of each class, with its first skills,
    // against a skeleton in front; each names what the attack does (null: PlayerTests covers it).
    [Theory]
    [InlineData(0, null, "hit", "buff")]        // (sword: PlayerTests), heavy blow, block (mirror buff)
    [InlineData(1, null, "shot", "stealth")]    // (arrow: PlayerTests), strong arrow, hide
    [InlineData(2, "shot", "control", "heal")]  // fireball, takes the mob over, heal
    [InlineData(3, "hit", "shot", "hit")]       // lunge, arrow, roll forward through the mob
    [InlineData(4, "hit", "hit", "buff")]       // axe, whirl while held, rage
    [InlineData(5, "shot", "buff", "summon")]   // dark sphere, rune (mana seal), risen skeleton
    public void Attacks_EachKeyDoesWhatItsClassDoes(int cls, string spd, string str, string spec)
    {
        Character p = PlayerTests.Enter(() => FileBasedPrefs.SetInt("curChar", cls));
        Assert.Equal((CharacterClasses)cls, p.charClass);
        Mob mob = PlayerTests.Spawn(p, new Vector3(0.6f, 0));
        PlayerTests.Face(mob.transform.position);
        p.HP_cur = p.HP_max / 2;
        string[] effects = { spd, str, spec };
        for (int key = 0; key < 3; key++)
        {
            if (effects[key] == null)
                continue;
            float hp = mob.HP_cur, life = p.HP_cur;
            int shots = Object.FindObjectsOfType<ArrowController>().Length, buffs = p.buffsList.Count, mobs = Object.FindObjectsOfType<Mob>().Length;
            Input.SetMouseButton(key, true);
            Frames(3);
            Input.SetMouseButton(key, false);
            Frames(12);
            bool done = effects[key] switch
            {
                "hit" => mob.HP_cur < hp,
                "shot" => Object.FindObjectsOfType<ArrowController>().Length > shots,
                "buff" => p.buffsList.Count > buffs,
                "heal" => p.HP_cur > life,
                "stealth" => p.ctrl.stealth,
                "control" => p.ctrl.controlledMob == mob.GetComponent<AIController>(),
                _ => Object.FindObjectsOfType<Mob>().Length > mobs,
            };
            Assert.True(done, $"{p.charClass} key {key}: {effects[key]}");
        }
        Assert.Empty(EngineHost.Errors);
    }
}
