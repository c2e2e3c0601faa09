/*
 * Tests the helpers directly: sprite and animator lookup, color and angle math, object swapping,
 * picking by world point and by mouse, the camera's field of view on a narrow screen, and what a
 * scene load keeps or clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportTests : GameTest
{
    [Fact]
    public void BitmapFindsSpritesAndAnimatorControllers()
    {
        // UI_fire is 0.32 units wide, and unknown names give null instead of throwing.
        Assert.Equal(0.32f, Bitmap.GetSprite("UI_fire").bounds.size.x, 3);
        Assert.Equal("Unit", Bitmap.GetAnimator("Unit").name);
        Assert.Null(Bitmap.GetAnimator("None"));
        Assert.Null(Bitmap.GetSprite("None"));
        Assert.Equal("chara", Util.GetSprite("Bitmap/chara").name);
    }

    [Fact]
    public void UtilHelpers()
    {
        // StringToColor takes Japanese or English color names and falls back to white.
        Assert.Equal(Color.red, Util.StringToColor("赤"));
        Assert.Equal(Color.blue, Util.StringToColor("Blue"));
        Assert.Equal(Color.white, Util.StringToColor("unknown"));
        // GetRange2D drops z: from (0, 0, 9) to (3, 4, 0) the 3 and 4 give 5.
        Assert.Equal(5f, Util.GetRange2D(new Vector3(0, 0, 9), new Vector3(3, 4, 0)));
        Assert.Equal(90f, Util.GetAim(Vector3.zero, Vector3.up), 3);
        Assert.Equal(0f, Util.Cos(90), 3);
        Assert.Equal(1f, Util.Sin(90), 3);
        // With no input GetInputVector2 returns zero, so the sum is the added vector itself.
        Assert.Equal(new Vector2(0.707f, 0.707f), Util.GetInputVector2() + new Vector2(0.707f, 0.707f));
        Assert.Equal("chara", Util.GetSprite("Bitmap/chara", "chara").name);
        Assert.Null(Util.GetSprite("Bitmap/chara", "other"));

        Do("click startButtom", "wait 90");
        GameObject a = new GameObject("a"), b = new GameObject("b");
        b.transform.position = new Vector3(4, 5, 0);
        // ReplaceObject swaps the two positions: a takes b's (4, 5, 0) and b takes a's zero.
        Util.ReplaceObject(a, b);
        Assert.Equal(new Vector3(4, 5, 0), a.transform.position);
        Assert.Equal(Vector3.zero, b.transform.position);
        a.AddComponent<BoxCollider2D>();
        a.layer = LayerMask.NameToLayer("Map");
        // The point (4.2, 5.3) falls on a's 2D collider, which is found only when the layer filter
        // matches. Nothing is found at (6, 5).
        Assert.Same(a, Util.GetOnWorldPoint(4.2f, 5.3f, "Map"));
        Assert.Null(Util.GetOnWorldPoint(4.2f, 5.3f, "Unit"));
        Assert.Null(Util.GetOnWorldPoint(6f, 5f));
        Assert.Equal("Map", Util.GetLayerName(a.GetComponent<BoxCollider2D>()));

        // With the mouse over world x 1.5, the second stage's place in the picker, both forms of
        // GetObjOnMouse return ほしのブロック, and the Unit layer filter finds nothing.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(1.5f, 0, 0));
        Assert.Equal("ほしのブロック", Util.GetObjOnMouse().name);
        Assert.Equal("ほしのブロック", Util.GetObjOnMouse<StageData>().name);
        Assert.Null(Util.GetObjOnMouse("Unit"));
    }

    [Fact]
    public void CameraWidensItsViewOnANarrowerScreen()
    {
        // A 600-pixel-wide screen gives a field of view of 80.
        Screen.width = 600;
        Do("click startButtom", "wait 90");
        Assert.Equal(80f, Camera.main.fieldOfView, 3);
    }

    [Fact]
    public void SceneLoadFadesOutResetsThePartyAndKeepsWhatIsKept()
    {
        Unit3D ally = UnitMgr.Create(Unit3D.uParty.Ally, "Mage", 1, 0, 0);
        UnitMgr.Create(Unit3D.uParty.Enemy, "Slime", 1, 2, 0);
        // Midway through the load the Title scene is still up under a partial fade. Once loaded,
        // the Stage scene has no loading canvas and still has SRF, the ally is inactive and the
        // enemy list is empty.
        Do("wait 130", "click startButtom", "wait 20");
        Assert.Contains("fade RGBA(0, 0, 0, 0.", Player.Show());
        Assert.Contains("scene Title", Player.Show());
        Do("wait 15");
        Assert.Contains("scene Stage", Player.Show());
        Assert.Null(Find("nowLoadCanvas"));
        Assert.NotNull(Find("SRF"));
        Assert.Null(Find("TitleManager"));
        Assert.False(ally.gameObject.activeSelf);
        Assert.Empty(UnitMgr.enemyList);
        Do("wait 30");
        Assert.Contains("fade RGBA(0, 0, 0, 0)", Player.Show());
    }
}
