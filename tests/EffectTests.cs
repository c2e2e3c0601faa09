/*
 * Checks the pooled effects: particle systems and sprite particles turn inactive when done and the
 * same instance is handed out again, and the pop-up number text rises from a unit's screen point
 * and is removed. Every test starts on the stage picker, reached from the title by the startButtom
 * click and a wait 90 step.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectTests : GameTest
{
    public EffectTests() => Do("click startButtom", "wait 90");

    [Fact]
    public void PooledParticleGoesBackToItsPoolAndIsLaunchedAgainAcrossScenes()
    {
        HitParticle hit = HitParticle.Play(1, 2, 3);
        Assert.Equal(new Vector3(1, 2, 3), hit.transform.position);
        // A second Play while the first particle is still active must give a different instance.
        // Only after the wait 70 step is the first one inactive and free to hand out again.
        Assert.NotSame(hit, HitParticle.Play(0, 0, 0));
        Do("wait 70");
        Assert.False(hit.gameObject.activeSelf);
        Do("key Escape", "wait 60");
        Assert.Contains("scene Title", Player.Show());
        // The same instance comes back after leaving for the Title scene, so the pool outlives the
        // scene change.
        Assert.Same(hit, HitParticle.Play(Vector3.one));
        foreach (System.Func<Vector3, Token3D> play in new System.Func<Vector3, Token3D>[] {
            p => HeartParticle.Play(p), p => DotBreakParticle.Play(p), p => DotHealParticle.Play(p), p => FireParticle.Play(p), p => PoisonParticle.Play(p) })
            Assert.True(play(Vector3.zero).GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void SpriteParticlesFlyShrinkAndReturn()
    {
        MoveParticle move = MoveParticle.Create(1, 1);
        StarParticle star = StarParticle.Create(0, 0, 90, 10, "red");
        Assert.Equal(Color.red, star.Color);
        Assert.InRange(move.Scale, 1f, 2.5f);
        Do("wait 1");
        Assert.True(star.transform.position.y > 0.1f);
        Assert.Equal(0f, star.transform.position.x, 3);
        Do("wait 120");
        Assert.False(move.gameObject.activeSelf);
        Assert.False(star.gameObject.activeSelf);
        // Create with only a position reuses the returned star and resets its scale to 1, so a
        // reused particle keeps no scale from its last launch.
        StarParticle again = StarParticle.Create(0, 0);
        Assert.Same(star, again);
        Assert.Equal(1f, again.Scale);
    }

    [Fact]
    public void PopStringRisesAtTheUnitsScreenPointAndVanishes()
    {
        Unit3D mage = UnitMgr.Create(Unit3D.uParty.Ally, "Mage", 1, 0, 0);
        Do("wait 1");
        mage.RecoverHpWithEffect(5);
        Text pop = Find<Text>("PopText(Clone)");
        Assert.Equal("5", pop.text);
        Assert.Equal(Color.green, pop.color);
        Vector3 start = Camera.main.WorldToScreenPoint(Vector3.zero);
        Do("wait 5");
        Assert.True(pop.rectTransform.position.y > start.y);
        Do("wait 60");
        Assert.Null(Find("PopText(Clone)"));
        // Makes 65 pop-ups in a row; the test passes only if none of these calls throws.
        for (int i = 0; i <= 64; i++) PopString.Exec("1", Vector3.zero);
    }
}
