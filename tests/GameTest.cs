using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test boots the game as the start does, from a clean engine and an empty save folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saveDir = Directory.CreateTempSubdirectory("game-test").FullName;
    readonly List<string> written = new List<string>();

    protected GameTest()
    {
        Application.persistentDataPath = saveDir;
        Boot();
    }

    /// <summary>A new start of the program: the statics a process would lose are cleared first.</summary>
    protected static void Boot()
    {
        UnitMgr.unitList.Clear();
        UnitMgr.enemyList.Clear();
        UnitMgr.activeAllyList.Clear();
        UnitMgr.teamList = new string[4];
        UnitMgr.currentUnit = null;
        HitParticle.Manager = null;
        HeartParticle.Manager = null;
        PoisonParticle.Manager = null;
        DotBreakParticle.Manager = null;
        DotHealParticle.Manager = null;
        FireParticle.Manager = null;
        MoveParticle.Manager = null;
        StarParticle.Manager = null;
        SRF.SELECT = 0;
        Player.Boot();
    }

    /// <summary>Runs start commands; returns what they printed.</summary>
    protected static string Do(params string[] commands) => string.Concat(commands.Select(Player.Do));

    protected static GameObject Find(string name) => Player.Find(name);

    protected static T Find<T>(string name) => Player.Find(name).GetComponent<T>();

    /// <summary>Writes an event script under Resources/Event for this test.</summary>
    protected string Script(string name, string text)
    {
        string path = Path.Combine(Resources.root, "Event", name + ".txt");
        File.WriteAllText(path, text);
        written.Add(path);
        return name;
    }

    /// <summary>Loads a script and plays it from a label, as a stage does.</summary>
    protected void Run(string name, string text, string label = "")
    {
        SRF.UpdateScenario(Script(name, text));
        SRF.Play(label);
    }

    public void Dispose()
    {
        foreach (string path in written) File.Delete(path);
        Directory.Delete(saveDir, true);
    }
}
