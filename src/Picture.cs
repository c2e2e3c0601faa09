/*
 * Shows named UI images from a pool of ten Image objects kept under one canvas. GetInstance builds
 * the canvas and pool on first use, and each public static method passes its call through it to
 * the matching instance method. Paint claims the first inactive Image, renames it to the caller's
 * name and activates it; the other methods find an Image by that name. Clear and ClearAll
 * deactivate it and restore its "SpriteN" name, which returns it to the pool. Move and Shake run
 * coroutines on this component that change the position over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Picture : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; GetInstance only builds a canvas and pool while this is null.
    /// </summary>
    static Picture singleton = null;

    const int MAX_SPRITE_NUM = 10; //最大描画数
    const int CANVAS_WIDTH  = 800; //キャンバスの横幅
    const int CANVAS_HEIGHT = 450; //キャンバスの高さ(Y座標がこれを超えると画面外に表示される)

    /// <summary>
    /// Index i holds the child named "Sprite"+i while idle; an Image counts as free while its
    /// GameObject is inactive.
    /// </summary>
    List<Image> ImageList = new List<Image>();

    //スプライトを表示させるキャンバスを取得する
    //そのシーンにキャンバスがなかった場合は新しく生成する(勝手にできるのでとても楽)
    public static Picture GetInstance()
    {
        if (singleton == null)
        {
            GameObject SpriteCanvas = Resources.Load<GameObject>("Prefabs/System/PictureCanvas");
            // The loop below writes into singleton.ImageList, so singleton must already be set
            // here; Awake, which Unity runs inside Instantiate for an active object carrying this
            // component, is what assigns it.
            GameObject ps = Instantiate(SpriteCanvas, Vector3.zero, Quaternion.identity);

            //とりあえずスプライト用のゲームオブジェクトを最大数だけ作っておく
            for (int i = 0; i < MAX_SPRITE_NUM; ++i)
            {
                GameObject MaskImageObj = new GameObject("Sprite" + i);
                // Starting inactive makes _GetSpriteNum treat each object as free until Paint
                // activates it.
                MaskImageObj.SetActive(false);
                RectTransform maskRect = MaskImageObj.AddComponent<RectTransform>();
                maskRect.localPosition = new Vector2(0, 0);
                maskRect.sizeDelta = new Vector2(100, 100);
                maskRect.SetParent(ps.transform, false);

                MaskImageObj.AddComponent<CanvasRenderer>();
                Image image = MaskImageObj.AddComponent<Image>();
                // Pictures take no pointer hits, so clicks reach UI elements behind them.
                image.raycastTarget = false;
                singleton.ImageList.Add(image);
            }
        }

        return singleton;
    }

    void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else if (singleton != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    //非アクティブになっていない(表示していない)スプライトを探す
    int _GetSpriteNum()
    {
        // -1 means every pooled Image is in use; callers must check for it before indexing the
        // list.
        int retVal = -1;
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (!ImageList[i].gameObject.activeInHierarchy)
            {
                retVal = i;
                break;
            }
        }
        
        if (retVal == -1)
        {
            Debug.LogError("スプライトが足りないよ！ 最大数が少ないんじゃないの？");
        }

        return retVal;
    }

    public static void Paint(string name, string path, float px = 0, float py = 0, float sizeX = 0, float sizeY = 0, int layer = -1)
    {
        GetInstance()._Paint(name, path, px, py, sizeX, sizeY, layer);
    }

    /// <summary>
    /// The name is the only handle to a painted picture; if two pictures share a name, Change,
    /// Move1, Move and Shake act only on the lower-index one.
    /// </summary>
    void _Paint(string name, string path, float px = 0, float py = 0, float sizeX = 0, float sizeY = 0, int layer = -1)
    {
        int index = _GetSpriteNum();
        if (index < 0) return;
        ImageList[index].gameObject.name = name;
        ImageList[index].rectTransform.localPosition = new Vector2(px, py);

        Sprite sprite = Bitmap.GetSprite(path); 

        //画像に設定されているピクセルあたりのユニット(ドット)数をもとにサイズ変更
        float xSize = sprite.bounds.size.x * (sprite.pixelsPerUnit / 100) * 100;
        // (pixelsPerUnit / 100) * 100 reduces to pixelsPerUnit, giving the sprite's size in
        // texture pixels: a 256-pixel-wide sprite at 100 pixels per unit has bounds 2.56, so 2.56
        // × 100 = 256, and at 50 pixels per unit 5.12 × 50 = 256 again.
        float ySize = sprite.bounds.size.y * (sprite.pixelsPerUnit / 100) * 100;

        ImageList[index].sprite = sprite;

        // Only sizeX is tested: a nonzero sizeX applies sizeX and sizeY as given, even when sizeY
        // is 0.
        if (sizeX == 0)
        {
            //Boundsのサイズが1ユニットを基準に拡大縮小する
            ImageList[index].rectTransform.sizeDelta = new Vector2(xSize, ySize);
        }
        else
        {
            ImageList[index].rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
        }

        // Later siblings draw over earlier ones on a Canvas, so the default -1 puts the picture on
        // top of every other child, while a given layer is a child index with 0 at the back.
        if (layer < 0)
        {
            ImageList[index].gameObject.transform.SetAsLastSibling();
        }
        else
        {
            ImageList[index].gameObject.transform.SetSiblingIndex(layer);
        }
        ImageList[index].gameObject.SetActive(true);
    }

    public static void Change(string name, string path)
    {
        GetInstance()._Change(name, path);
    }

    void _Change(string name, string path)
    {
        // Matches regardless of active state, since idle Images answer only to their "SpriteN"
        // names; the sprite is swapped without resizing the RectTransform.
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                ImageList[i].sprite = Bitmap.GetSprite(path);
                break;
            }
        }
    }

    public static void Clear(string name)
    {
        GetInstance()._Clear(name);
    }

    void _Clear(string name)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            // Only the first active match is cleared, so a name painted twice needs two Clear
            // calls.
            if (ImageList[i].gameObject.name == name && ImageList[i].gameObject.activeInHierarchy)
            {
                ImageList[i].gameObject.SetActive(false);
                ImageList[i].gameObject.name = "Sprite" + i; //待機中はまとめて管理するためにもとの名前に戻す
                break;
            }
        }
    }

    public static void ClearAll()
    {
        GetInstance()._ClearAll();
    }

    void _ClearAll()
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.activeInHierarchy)
            {
                ImageList[i].gameObject.SetActive(false);
                ImageList[i].gameObject.name = "Sprite" + i; //待機中はまとめて管理するためにもとの名前に戻す
            }
        }
    }

    public static void MoveLayerLast(string name)
    {
        GetInstance()._MoveLayerLast(name);
    }
    void _MoveLayerLast(string name)
    {
        // Unlike Move1, the layer methods do not stop at the first match, so every Image with this
        // name moves.
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                ImageList[i].gameObject.transform.SetAsLastSibling(); //Canvas内の子オブジェクトの中での移動
            }
        }
    }

    public static void MoveLayerFirst(string name)
    {
        GetInstance()._MoveLayerFirst(name);
    }
    void _MoveLayerFirst(string name)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                ImageList[i].gameObject.transform.SetAsFirstSibling();
            }
        }
    }

    public static void MoveLayer(string name, int layer)
    {
        GetInstance()._MoveLayer(name, layer);
    }
    void _MoveLayer(string name, int layer)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                ImageList[i].gameObject.transform.SetSiblingIndex(layer);
            }
        }
    }

    public static void Move1(string name, float px, float py)
    {
        GetInstance()._Move1(name, px, py);
    }

    void _Move1(string name, float px, float py)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                ImageList[i].gameObject.transform.localPosition = new Vector2(px, py);
                break;
            }
        }
    }

    public static void Move(string name, float px, float py, float time = 0.5f)
    {
        GetInstance()._Move(name, px, py, time);
    }

    void _Move(string name, float px, float py, float time = 0.5f)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                // The coroutine belongs to this component, so it keeps advancing each frame after
                // Move returns.
                StartCoroutine(_MoveAnimation(ImageList[i], px, py, time));
                break;
            }
        }
    }

    IEnumerator _MoveAnimation(Image image, float px, float py, float time = 0.5f)
    {
        GameObject obj = image.gameObject;
        
        float mx = obj.transform.localPosition.x;
        float my = obj.transform.localPosition.y;
        float dx = px - mx;
        float dy = py - my;

        float currentTime = 0;
        // Progress is elapsed time over time, clamped to 1: with time 0.5 and 0.1-second frames
        // the picture is 20%, 40%, 60% of the way there, and so on; with time 0 or less the loop
        // never runs.
        while (currentTime < time)
        {
            currentTime += Time.deltaTime; //１フレームの時間を足していっているだけ

            //位置を初期位置から目標値まで補完している
            obj.transform.localPosition = new Vector2(mx + dx * Mathf.Clamp01(currentTime / time), my + dy * Mathf.Clamp01(currentTime / time));
            yield return null; //1フレーム処理を中断して、次のフレームで処理を開始する
        }
        // Sets the exact target, which is the only move made when time is 0 or less.
        obj.transform.localPosition = new Vector2(px, py);
    }

    public static void Shake(string name, float time = 1.0f)
    {
        GetInstance()._Shake(name, time);
    }

    void _Shake(string name, float time = 1.0f)
    {
        for (int i = 0; i < MAX_SPRITE_NUM; ++i)
        {
            if (ImageList[i].gameObject.name == name)
            {
                StartCoroutine(_ShakeAnimation(ImageList[i], time));
                break;
            }
        }
    }

    IEnumerator _ShakeAnimation(Image image, float time = 1.0f)
    {
        float mx = image.rectTransform.localPosition.x;
        float my = image.rectTransform.localPosition.y;

        float sx = image.rectTransform.sizeDelta.x;
        float sy = image.rectTransform.sizeDelta.y;
        // The picture is enlarged by 10% while it shakes and restored afterwards from sx and sy.
        image.rectTransform.sizeDelta = new Vector2(sx*1.1f, sy*1.1f);

        float currentTime = time;
        // Counts down and still runs while currentTime is 0, so even time 0 shakes for one frame;
        // time 1.0 at 60 frames per second gives about 60 frames.
        while (currentTime >= 0)
        {
            currentTime -= Time.deltaTime; //１フレームの時間を引いていっているだけ

            // Each frame applies a fresh random offset of up to 30 in x and y around the starting
            // point, not added to the previous frame's offset.
            image.gameObject.transform.localPosition = new Vector2(mx + Random.Range(-30f, 30f), my + Random.Range(-30f, 30f));
            yield return null; //1フレーム処理を中断して、次のフレームで処理を開始する
        }
        image.rectTransform.localPosition = new Vector2(mx,my);
        image.rectTransform.sizeDelta = new Vector2(sx, sy);
    }
}
