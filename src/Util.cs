/*
 * Static helpers for a Unity game. They load sprites from Resources, do degree-based trigonometry
 * and aim angles, measure 2D distances and read normalized input axes. They also find the object
 * under the mouse or at a world point through 2D or 3D physics queries, give the camera's world
 * bounds, map color names to Color, and read layer names. Each method works only from its
 * arguments and Unity's global input, camera and physics state. The mouse and bounds helpers go
 * through Camera.main, so the scene needs a camera tagged MainCamera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Util {
    #region //コンストラクタ
    /// <summary> コンストラクタ </summary>
    private Util() {
    }
    #endregion
    #region //バトルアニメに使用するディクショナリ
    private static Dictionary<string, int> bt = null;
    #endregion
    #region //GetSprite : Spriteの取得
    /// <summary>
    /// Spriteの取得を取得する.
    /// 引数に使用する画像名を指定してスプライトを取得する.
    /// 引数に使用する画像名 + Spriteに指定したのスプライト名を指定して使用するスプライトを指定する.
    /// </summary>
    /// <param name="fileName">使用する画像名</param>
    /// <param name="spriteName">使用するスプライト名</param>
    public static Sprite GetSprite(string fileName, string spriteName = "") {
        // With no sprite name, the path is loaded as a single Sprite asset. Otherwise every
        // sub-sprite of the sliced texture at that path is loaded, and the first whose name
        // matches exactly is returned; the result is null when none matches.
        if (spriteName == string.Empty) {
            return Resources.Load<Sprite>(fileName);
        }
        else {
            Sprite[] sprites = Resources.LoadAll<Sprite>(fileName);
            return Array.Find(sprites, sprite => sprite.name.Equals(spriteName));
        }
    }
    #endregion
    /// <summary>度数法で角度を出してやる奴.</summary>
    public static float Cos(float deg) {
        // deg 90 becomes about 1.5708 rad, so Cos gives about 0.
        return Mathf.Cos(Mathf.Deg2Rad * deg);
    }

    /// <summary>
    /// Takes degrees like Cos, so Sin(30) gives about 0.5.
    /// </summary>
    public static float Sin(float deg) {
        return Mathf.Sin(Mathf.Deg2Rad * deg);
    }

    /// <summary>hitman→target に対する角度（Degree 度数法）を求める</summary>
    /// <param name="hitman">中心となるオブジェクト</param>
    /// <param name="target">発射されたもの</param>
    /// <returns>求まった角度</returns>
    public static float GetAim(GameObject hitman, GameObject target) {
        //ゲームオブジェクトから位置をとる
        Vector3 p1 = target.transform.position;
        Vector3 p2 = hitman.transform.position;

        // Only x and y count, so z is ignored. Atan2 measures counterclockwise from the +x axis in
        // the range -180 to 180; a target straight below the center (dx 0, dy -1) gives -90.
        float dx = p1.x - p2.x;
        float dy = p1.y - p2.y;

        //deg
        return Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
    }
    /// <summary> 度数で角度を求める </summary>
    /// <param name="hitman"> 中心となるオブジェクト </param>
    /// <param name="target"> 発射されるもの </param>
    /// <returns> 求まった角度 </returns>
    public static float GetAim(Vector3 hitman, Vector3 target) {
        //VECTOR3で位置を取る
        Vector3 p1 = target;
        Vector3 p2 = hitman;

        //差分
        float dx = p1.x - p2.x;
        float dy = p1.y - p2.y;

        //度数
        return Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
    }

    public static float GetAimMouse(GameObject hitman) {
        // The mouse point is converted to world space so that its x and y can be compared with the
        // object's position, as in GetAim.
        Vector3 p1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 p2 = hitman.transform.position;

        float dx = p1.x - p2.x;
        float dy = p1.y - p2.y;

        //deg
        return Mathf.Atan2(dy, dx) * Mathf.Rad2Deg;
    }

    public static float GetRange2D(GameObject a, GameObject b) {
        // Local positions are relative to each object's parent, so the result is a true distance
        // only when both share the same parent. For example, (0,0) and (3,4) give 5.
        Vector2 p1 = a.transform.localPosition;
        Vector2 p2 = b.transform.localPosition;

        float dx = Mathf.Abs(p1.x - p2.x);
        float dy = Mathf.Abs(p1.y - p2.y);
        return Mathf.Sqrt((dx * dx) + (dy * dy));
    }

    public static float GetRange2D(Vector3 a, Vector3 b) {
        // Converting Vector3 to Vector2 drops z, so only the x-y plane distance is measured.
        Vector2 p1 = a;
        Vector2 p2 = b;

        float dx = Mathf.Abs(p1.x - p2.x);
        float dy = Mathf.Abs(p1.y - p2.y);
        return Mathf.Sqrt((dx * dx) + (dy * dy));
    }
    public static Vector2 GetInputVector2() {
        // GetAxisRaw gives unsmoothed -1, 0 or 1 from keys. Normalizing turns a diagonal (1,1)
        // into about (0.707,0.707), so diagonal movement is not faster; (0,0) stays zero.
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");

        return new Vector2(x, y).normalized;
    }

    public static Vector3 GetMousePosition() {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public static float MouseX {
        get { return GetMousePosition().x; }
    }

    public static float MouseY {
        get { return GetMousePosition().y; }
    }
    public static GameObject GetObjectOnMouse(string layerMask = "") {
        RaycastHit2D hitUi;
        // The zero direction makes the raycast a test of whatever 2D collider lies at the mouse
        // point. Shifting 1 by the layer index builds a one-layer mask, so layer 8 gives 256. Only
        // this branch limits the distance to 0.1.
        if (layerMask != string.Empty) {
            int mask = 1 << LayerMask.NameToLayer(layerMask);
            hitUi = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0.1f, mask);
        }
        else {
            hitUi = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        }
        // RaycastHit2D has a null transform when nothing was hit, so null is returned then.
        if (hitUi.transform != null) {
            return hitUi.transform.gameObject;
        }
        return null;
    }

    public static Type GetObjectOnMouse<Type>(string layerMask = "") {
        RaycastHit2D hitUi;
        if (layerMask != string.Empty) {
            int mask = 1 << LayerMask.NameToLayer(layerMask);
            hitUi = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0.1f, mask);
        }
        else {
            hitUi = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        }
        if (hitUi.transform != null) {
            // Returns the component from the hit object itself, or default(Type) when nothing is
            // under the mouse.
            return hitUi.transform.gameObject.GetComponent<Type>();
        }
        return default(Type);
    }

    public static GameObject GetObjOnMouse(string layerMask = "") {
        // This is the 3D version. With no layer name the default raycast layers are used, and the
        // ray runs from the camera through the mouse with no distance limit.
        int mask = layerMask != string.Empty ? 1 << LayerMask.NameToLayer(layerMask) : Physics.DefaultRaycastLayers;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask)) {
            return hit.collider.gameObject;
        }
        return null;
    }

    public static Type GetObjOnMouse<Type>(string layerMask = "") {
        int mask = layerMask != string.Empty ? 1 << LayerMask.NameToLayer(layerMask) : Physics.DefaultRaycastLayers;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask)) {
            // The component is read from the collider's own object, not from any parent that holds
            // the Rigidbody.
            return hit.collider.transform.GetComponent<Type>();
        }

        return default(Type);
    }

    public static GameObject GetOnWorldPoint(Vector2 pos, string layerMask = "") {
        // Forwards to the float overload so that both share one lookup.
        return GetOnWorldPoint(pos.x, pos.y, layerMask);
    }

    public static GameObject GetOnWorldPoint(float px, float py, string layerMask = "") {
        Vector2 pos = new Vector2(px, py);
        RaycastHit2D hitUi;
        if (layerMask != string.Empty) {
            int mask = 1 << LayerMask.NameToLayer(layerMask);
            // A linecast from a point to the same point finds a 2D collider that covers that world
            // point.
            hitUi = Physics2D.Linecast(pos, pos, mask);
        }
        else {
            hitUi = Physics2D.Linecast(pos, pos);
        }
        if (hitUi.transform != null) {
            return hitUi.transform.gameObject;
        }
        return null;
    }

    public static Type GetOnWorldPoint<Type>(Vector2 pos, string layerMask = "") {
        return GetOnWorldPoint<Type>(pos.x, pos.y, layerMask);
    }

    public static Type GetOnWorldPoint<Type>(float px, float py, string layerMask = "") {
        Vector2 pos = new Vector2(px, py);
        RaycastHit2D hitUi;
        if (layerMask != string.Empty) {
            int mask = 1 << LayerMask.NameToLayer(layerMask);
            hitUi = Physics2D.Linecast(pos, pos, mask);
        }
        else {
            hitUi = Physics2D.Linecast(pos, pos);
        }
        if (hitUi.transform != null) {
            return hitUi.transform.gameObject.GetComponent<Type>();
        }
        return default(Type);
    }

    /// <summary>ワールド座標の右上</summary>
    /// <returns>ワールド座標の右上を返す</returns>
    public static Vector2 GetWorldMax() {
        // Viewport (1,1) maps to the top-right of the camera view and (0,0) to the bottom-left;
        // together they give the visible world bounds.
        return Camera.main.ViewportToWorldPoint(Vector2.one);
    }

    /// <summary>ワールド座標の左下</summary>
    /// <returns>ワールド座標の左下を返す</returns>
    public static Vector2 GetWorldMin() {
        return Camera.main.ViewportToWorldPoint(Vector2.zero);
    }


    #region //文字列カラー変換

    public static Color StringToColor(string colorName) {
        // Lowercasing lets "RED" or "Red" match the English names; the Japanese names have no
        // case. Any unlisted name, including an empty one, falls through to white.
        switch (colorName.ToLower()) {
            case "ホワイト":
            case "白":
            case "white":
                return Color.white;
            case "ブラック":
            case "黒":
            case "black":
                return Color.black;
            case "レッド":
            case "赤":
            case "red":
                return Color.red;
            case "イエロー":
            case "黄":
            case "yellow":
                return Color.yellow;
            case "グリーン":
            case "緑":
            case "green":
                return Color.green;
            case "ブルー":
            case "青":
            case "blue":
                return Color.blue;
            case "パープル":
            case "紫":
            case "purple":
                // Purple has no built-in Color, so it is built from 0.6 red, no green and full
                // blue.
                return new Color(0.6f, 0f, 1f);
        }
        return Color.white;
    }
    #endregion

    public static string GetLayerName(Collider2D coll) {
        // The layer index of the collider's object is turned back into the name that was set in
        // the project's layer settings.
        return LayerMask.LayerToName(coll.gameObject.layer);
    }

    public static string GetLayerName(Collision2D coll) {
        return LayerMask.LayerToName(coll.gameObject.layer);
    }

    public static void ReplaceObject(GameObject a, GameObject b) {
        // The first position is held in temp before it is overwritten, so the two objects trade
        // places; local positions are swapped, which is in each object's parent space.
        Vector3 temp = a.transform.localPosition;
        a.transform.localPosition = b.transform.localPosition;
        b.transform.localPosition = temp;
    }
}
