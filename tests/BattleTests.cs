/*
 * Starts the game, spawns units through UnitMgr and checks the numbers the battle rules give for
 * stats, damage, experience, conditions and the action loop. Each test begins with the
 * constructor's click on startButtom and a "wait 90" command, then spawns units with Create, which
 * runs a "wait 1" so a step has passed before the unit is read. Damage is checked as a range that
 * allows for the reduction of up to 14 percent noted in the damage test. The later tests call
 * DamageFlow or UpdateAction and wait, then read HP, position, conditions and animator triggers.
 */
using UnityEngine;

public class BattleTests : GameTest
{
    public BattleTests() => Do("click startButtom", "wait 90");

    static Unit3D Create(Unit3D.uParty party, string key, int level, float x, float z)
    {
        Unit3D unit = UnitMgr.Create(party, key, level, x, z);
        Do("wait 1");
        return unit;
    }

    [Fact]
    public void StatsFollowLevelConditionsAndSkills()
    {
        Unit3D slime = Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 0);
        // At level 1 the expected values are MaxHP 66 and ATK 16; the condition at 0.5 raises ATK
        // by a quarter, from 16 to 20.
        Assert.Equal(66, slime.MaxHP);
        Assert.Equal(16, slime.ATK);
        slime.IncrCondition("攻撃ＵＰ", 0.5f);
        Assert.Equal(20, slime.ATK);
        // This skill is off at HP 40 of 66 and on at 33, exactly half, so half counts; it lifts
        // ATK from 20 to 24.
        slime.Skill.Add("半減時攻撃ＵＰ");
        slime.HP = 40;
        Assert.Equal(20, slime.ATK);
        slime.HP = 33;
        Assert.Equal(24, slime.ATK);
        slime.IncrCondition("防御ＤＯＷＮ", 0.5f);
        Assert.Equal(6, slime.DEF);
        // At HP 33 the expected Interval is 1.5; at HP 10 it is 0.5, and the skill added next
        // changes nothing further.
        slime.IncrCondition("ファスト", 0.5f);
        slime.Skill.Add("瀕死時速度ＵＰ");
        Assert.Equal(1.5f, slime.Interval);
        slime.HP = 10;
        Assert.Equal(0.5f, slime.Interval);
        slime.Skill.Add("半減時速度ＵＰ");
        Assert.Equal(0.5f, slime.Interval);
        // Scale 2 gives 264 = 66 × 4, so MaxHP grows with the square of Scale.
        slime.Scale = 2f;
        Assert.Equal(264, slime.MaxHP);
    }

    [Fact]
    public void DamageUsesMagicDefenceElementsAndNeighbours()
    {
        Unit3D mage = Create(Unit3D.uParty.Ally, "Mage", 10, 0, 0);
        Unit3D slime = Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 1);
        float aisyo;
        int damage = mage.DamageCalc(slime, out aisyo);
        Assert.Equal(0.75f, aisyo);
        // (ATK 40 - MDF 11 * 0.5) * 0.75, less up to 14 %.
        Assert.InRange(damage, 22, 26);
        // Two neighbours of the target with this skill halve the damage, from 22..26 to 11..13.
        Create(Unit3D.uParty.Enemy, "Slime", 1, 1, 1).Skill.Add("隣接防御ＵＰ");
        Create(Unit3D.uParty.Enemy, "Slime", 1, -1, 1).Skill.Add("隣接防御ＵＰ");
        Assert.InRange(mage.DamageCalc(slime, out aisyo), 11, 13);
        // A skill named after the target's RaceType doubles the damage back to 22..26.
        mage.Skill.Add(slime.RaceType + "特効");
        Assert.InRange(mage.DamageCalc(slime, out aisyo), 22, 26);
        // Element 3 moves aisyo from 0.75 to 1.5, doubling the damage to 44..52.
        slime.Element = 3;
        Assert.InRange(mage.DamageCalc(slime, out aisyo), 44, 52);
        Assert.Equal(1.5f, aisyo);
        slime._MDF = 40;
        mage._ATK = 1;
        Assert.Equal(1, mage.DamageCalc(slime, out aisyo));
    }

    [Fact]
    public void DamageFlowPoisonsDrainsCountersAndDefeats()
    {
        Unit3D mage = Create(Unit3D.uParty.Ally, "Mage", 10, 0, 0);
        Unit3D slime = Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 1);
        mage.Skill.AddRange(new[] { "毒攻撃", "生命力奪取" });
        slime.Skill.Add("カウンター");
        mage.HP = 100;
        mage.DamageFlow(slime);
        // The slime starts at MaxHP 66, so its lost HP is the damage dealt.
        int dealt = 66 - slime.HP;
        Assert.InRange(dealt, 22, 26);
        Assert.True(slime.IsCondition("毒"));
        // The drain gives back a quarter of the damage, rounded down by integer division: 24 dealt
        // gives 6.
        Assert.Equal(100 + dealt / 4, mage.HP);
        Assert.Contains("Damage", slime.GetAnimator.triggers);
        // The counter resets the target's timer past its interval, so it acts at once.
        slime.UpdateAction();
        Do("wait 20");
        Assert.True(mage.HP < 100 + dealt / 4);
        // At HP 5 the hit is lethal: Down fires at once, and 40 steps later the unit is gone from
        // the scene and from EnemyCount.
        slime.HP = 5;
        mage.DamageFlow(slime);
        Assert.Contains("Down", slime.GetAnimator.triggers);
        Do("wait 40");
        Assert.False(slime.isAlive);
        Assert.Null(Find("Slime"));
        Assert.Equal(0, UnitMgr.EnemyCount);
    }

    [Fact]
    public void ExperienceFollowsTheLevelGapAndLevelsUpToTheCap()
    {
        Unit3D mage = Create(Unit3D.uParty.Ally, "Mage", 3, 0, 0);
        Unit3D low = Create(Unit3D.uParty.Enemy, "Slime", 1, 3, 3);
        Unit3D high = Create(Unit3D.uParty.Enemy, "Slime", 5, -3, 3);
        // Level 3 against level 1 gives 10 and against level 5 gives 42; an EXP set on the target
        // replaces the computed value.
        Assert.Equal(10, mage.ExpCalc(low));
        Assert.Equal(42, mage.ExpCalc(high));
        high.EXP = 100;
        Assert.Equal(100, mage.ExpCalc(high));
        // 90 + 30 = 120 passes the 100 needed at level 3 and carries 20 over, with 80 more needed
        // for level 5.
        mage.GetExp(90);
        mage.GetExp(30);
        Assert.Equal(4, mage.Level);
        Assert.Equal(20, mage.TotalEXP);
        Assert.Equal(80, mage.NextEXP);
        mage.MaxLevel = 5;
        mage.GetExp(100);
        Assert.Equal(5, mage.Level);
        mage.GetExp(50);
        Assert.Equal(5, mage.Level);
        Assert.Equal(0, mage.NextEXP);
    }

    [Fact]
    public void ConditionsStackToOneWearOffAndCanBeImmune()
    {
        Unit3D slime = Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 0);
        // Three additions of 0.6 end at 1.2, not 1.8; the check compares to three decimal places.
        slime.IncrCondition("スロウ", 0.6f);
        slime.IncrCondition("スロウ", 0.6f);
        slime.IncrCondition("スロウ", 0.6f);
        Assert.Equal(1.2f, slime.Conditions["スロウ"], 3);
        // Lowering all by 1.1 leaves 0.1, still active; the further −0.2 takes it below zero and
        // removes the key.
        slime.IncrAllCondition(-1.1f);
        Assert.True(slime.IsCondition("スロウ"));
        slime.IncrCondition("スロウ", -0.2f);
        Assert.False(slime.Conditions.ContainsKey("スロウ"));
        slime.IncrCondition("毒", 0f);
        Assert.False(slime.IsCondition("毒"));
        slime.Skill.Add("毒無効");
        slime.Conditions.Clear();
        slime.IncrCondition("毒", 0.5f);
        Assert.False(slime.IsCondition("毒"));
        slime.Skill.Add("状態異常無効");
        slime.IncrCondition("スロウ", 0.5f);
        Assert.Empty(slime.Conditions);
    }

    [Fact]
    public void UpdateActionAttacksInRangeAndEnemiesCloseInWhilePoisonBites()
    {
        Unit3D mage = Create(Unit3D.uParty.Ally, "Mage", 1, 0, 0);
        Unit3D near = Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 1);
        Unit3D far = Create(Unit3D.uParty.Enemy, "Slime", 1, 3, 0);
        far.IncrCondition("毒", 0.5f);
        // The mage attacks the slime one unit away, while the far slime moves from x 3 to x 2 and
        // ends facing 270 degrees.
        for (int i = 0; i < 150; i++)
        {
            mage.UpdateAction();
            far.UpdateAction();
            Do("wait 1");
        }
        Assert.True(near.HP < near.MaxHP);
        Assert.Equal(new Vector3(2, 0, 0), far.transform.position);
        Assert.Equal(270f, far.AngleY, 1);
        // Poison took 4 HP from 66, and the poison amount fell from 0.5 to about 0.4.
        Assert.Equal(66 - 4, far.HP);
        Assert.InRange(far.Conditions["毒"], 0.39f, 0.41f);
    }
}
