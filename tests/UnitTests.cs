/*
 * Drives scripted unit commands, waves, map changes, team save and launch, the status window and
 * click picking, then asserts the resulting unit state. Each test starts from the stage that the
 * constructor's click and 90-tick wait reach. Scripts passed to Run end with exit, and a following
 * wait lets their timed moves settle before checking.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitTests : GameTest
{
    /// <summary>Units fight where a camera looks on: the stage picker.</summary>
    public UnitTests() => Do("click startButtom", "wait 90");

    static Unit3D Unit(string name) => UnitMgr.GetUnit(name, true);

    [Fact]
    public void UnitCommandsCreateMoveTurnEscapeLaunchAndDestroy()
    {
        Run("Units", @"create 味方 Mage 3 0 0
create 敵 Slime 2 3 0
create 中立 Slime 1 -3 0
move Mage 0 2 0.1
wait 0.3
move3d Mage 0 1 2 0.1
wait 0.3
look Mage 90
action Mage Attack
escape Mage
launch Mage 1 1
look Mage Slime
wait 0.1
exit
");
        Do("wait 8");
        // The party word on each create line decides which count it raises, so the three creates
        // give one of each.
        Assert.Equal(1, UnitMgr.AllyCount);
        Assert.Equal(1, UnitMgr.EnemyCount);
        Assert.Equal(1, UnitMgr.NeutralCount);
        Assert.Equal(3, Unit("Mage").Level);
        // The long wait lets the move, move3d and launch steps finish, so the position checks see
        // final values.
        Do("wait 60");
        Unit3D mage = Unit("Mage");
        Assert.Equal(new Vector3(1, 0, 1), mage.transform.position);
        // This is consistent with looking from (1,0,1) toward the enemy Slime created at (3,0,0):
        // atan2(2, -1) gives 116.57 degrees.
        Assert.Equal(116.57f, mage.AngleY, 2);
        Assert.Contains("Attack", mage.GetAnimator.triggers);
        Run("Destroy", "setangle Mage 0 180 0\nescape 敵\ndestroy Mage\nexit\n");
        Do("wait 5");
        Assert.Equal(0, UnitMgr.EnemyCount);
        Assert.Equal(0, UnitMgr.AllyCount);
        Assert.Empty(UnitMgr.unitList);
        Assert.Null(Find("Mage"));
        Run("DestroyAll", "destroy 敵\nexit\n");
        Do("wait 3");
        Assert.Empty(UnitMgr.enemyList);
    }

    [Fact]
    public void WaveSpawnsAtTheSpawnPointGivenAtTheLevelGiven()
    {
        Run("Wave", "wave Slime 3 5 4\nwave Slime 6 2\nexit\n");
        Do("wait 5");
        // The test only pins these exact outcomes; the argument meanings are not asserted.
        Unit3D first = UnitMgr.enemyList[0], second = UnitMgr.enemyList[1];
        Assert.Equal(new Vector3(4, 0, 0), first.transform.position);
        Assert.Equal(5, first.Level);
        Assert.Equal(new Vector3(0, 0, -6), second.transform.position);
        Assert.Equal(2, second.Level);
        Assert.Contains("Press", first.GetAnimator.triggers);
    }

    [Fact]
    public void ChangeMapBringsTheMapAndItsPlayerUnit()
    {
        Run("Map", "changemap Stage1\nexit\n");
        Do("wait 3");
        Assert.NotNull(Find("Stage1"));
        Assert.Equal("ゴール", Map.GetMap(new Vector3(6, 0, 1)).NickName);
        Assert.Equal(1, UnitMgr.AllyCount);
        Assert.Equal(Unit("Mage"), UnitMgr.GetUnit(new Vector3(1, 0, 1)));
    }

    [Fact]
    public void TeamIsSavedByGridAndLaunchedAroundAPoint()
    {
        Unit3D a = UnitMgr.Create(Unit3D.uParty.Ally, "Mage", 1, -1, 1);
        Unit3D b = UnitMgr.Create(Unit3D.uParty.Ally, "Slime", 1, 1, 1);
        UnitMgr.Create(Unit3D.uParty.Enemy, "Slime", 1, 0, 0);
        Do("wait 2");
        UnitMgr.SetTeamList(Vector3.zero, 1);
        // The center enemy is not saved. a at (-1,1) fills the first slot and b at (1,1) the
        // third, leaving the remaining slots empty.
        Assert.Equal($"{a.GetInstanceID()},,{b.GetInstanceID()},,,,,,,", UnitMgr.teamList[1]);
        a.Escape();
        UnitMgr.TeamLaunch(new Vector3(5, 0, 5), 1);
        // The saved offset is kept around the new point: (5,0,5) + (-1,0,1) gives (4,0,6).
        Assert.Equal(new Vector3(4, 0, 6), a.transform.position);
        Assert.Equal(180f, a.AngleY, 1);
        Assert.Equal(new[] { a, b }, UnitMgr.activeAllyList);
        UnitMgr.TeamLaunch(Vector3.zero, 1);
        Do("wait 20");
        Assert.Equal(new Vector3(-1, 0, 1), a.transform.position);
        Assert.Contains("LowJump", a.GetAnimator.triggers);
        UnitMgr.Destroy("Mage");
        // Destroying Mage drops it from the relaunched team, so only b becomes active.
        UnitMgr.TeamLaunch(Vector3.zero, 1);
        Assert.Equal(new[] { b }, UnitMgr.activeAllyList);
        UnitMgr.EscapeAll(Unit3D.uParty.Ally);
        Run("Map", "changemap Stage1\nchangemap Stage2\nexit\n");
        Do("wait 3");
        Unit3D first = UnitMgr.GetUnit(new Vector3(1, 0, 1)), second = UnitMgr.GetUnit(new Vector3(1, 0, 2));
        // Both maps' player units share a name yet stay distinct units at two cells.
        Assert.Equal(first.name, second.name);
        UnitMgr.SetTeamList(new Vector3(1, 0, 1), 2);
        UnitMgr.EscapeAll(Unit3D.uParty.Ally);
        UnitMgr.TeamLaunch(new Vector3(4, 0, 5), 2);
        // Saving around (1,0,1) and launching at (4,0,5) keeps offsets (0,0) and (0,1).
        Assert.Equal(new Vector3(4, 0, 5), first.transform.position);
        Assert.Equal(new Vector3(4, 0, 6), second.transform.position);
    }

    [Fact]
    public void StatusWindowShowsTheUnit()
    {
        Unit3D mage = UnitMgr.Create(Unit3D.uParty.Ally, "Mage", 4, 0, 0);
        UnitMgr.ShowUnitStatus(mage);
        Assert.Equal("見習い魔法使い", Find<Text>("nameLabel").text);
        Assert.Equal("4", Find<Text>("statusLv").text);
        Assert.Equal("140/140", Find<Text>("statusHP").text);
        Assert.Equal("魔法型", Find<Text>("statusType").text);
        Assert.Equal("UI_fire", Find<Image>("elementImage").sprite.name);
        UnitMgr.ShowUnitStatus(false);
        Assert.Null(Find("statusWindow"));
    }

    [Fact]
    public void ClickedUnitIsFoundThroughTheCamera()
    {
        Unit3D mage = UnitMgr.Create(Unit3D.uParty.Ally, "Mage", 1, 0, 0);
        // The point sits half a unit above the unit's origin, so the cursor lands on its body.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 0.5f, 0));
        Assert.Equal(mage, UnitMgr.GetClickUnit());
        Input.mousePosition = Vector3.zero;
        // The screen corner aims away from any unit, so no unit is found.
        Assert.Null(UnitMgr.GetClickUnit());
    }
}
