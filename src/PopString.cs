/*
 * Shows short strings, such as damage numbers, over a world position and animates them as a brief
 * bounce before hiding them. GetInstance builds a screen-space overlay canvas carrying this
 * component, plus a pool of 64 Text objects from a prefab. Exec takes the first inactive Text,
 * places it and starts PopAndVanish, which deactivates it again to return it to the pool. The
 * three Exec overloads differ only in how the position is passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//エフェクトやダメージを数字で表現するやつ
//引数で文字列を取るだけの作りにしたぞ！
public class PopString : MonoBehaviour
{
    public GameObject popCanvas;
    static PopString singleton = null;

    const int MAX_TEXT_NUM = 64; //最大描画数
    const int CANVAS_WIDTH = 800; //キャンバスの横幅
    const int CANVAS_HEIGHT = 450; //キャンバスの高さ(Y座標がこれを超えると画面外に表示される)

    //どうせTextコンポーネントしか扱わないのでListで文字を保存しておきます
    List<Text> popTextList = new List<Text>();

    //文字を表示するキャンバスを取得する
    //そのシーンにキャンバスがなかった場合は新しく生成する(勝手にできるのでとても楽)
    public static PopString GetInstance()
    {
        if (singleton == null)
        {
            //空オブジェクトを生成してCanvasをつける
            GameObject popTextObj = new GameObject("PopStrings");
            RectTransform rect = popTextObj.AddComponent<RectTransform>();
            Canvas canvas = popTextObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 1 draws these texts above overlay canvases left at order 0.
            canvas.sortingOrder = 1;

            CanvasScaler scaler = popTextObj.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Layout is designed against 800×450 and scaled to the actual screen size.
            scaler.referenceResolution = new Vector2(CANVAS_WIDTH, CANVAS_HEIGHT);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            // AddComponent runs Awake at once, which sets singleton, so the loop below can already
            // add to singleton.popTextList.
            popTextObj.AddComponent<PopString>(); //スクリプトも生成したキャンバスにアタッチ
            
            //Resourcesフォルダに保存したテキストのプレハブをロード
            GameObject textPrefab = Resources.Load<GameObject>("Prefabs/System/PopText");

            //とりあえずテキスト用のゲームオブジェクトを最大数だけ作っておく
            for (int i = 0; i < MAX_TEXT_NUM; ++i)
            {
                GameObject popTextObject = Instantiate(textPrefab);
                popTextObject.SetActive(false);
                popTextObject.transform.SetParent(popTextObj.transform, false);
                Text popText = popTextObject.GetComponent<Text>();

                singleton.popTextList.Add(popText);
            }

            //インスタンスのほうにもキャンバスを入れておく
            singleton.popCanvas = popTextObj;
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

    //Vector2
    public static void Exec(string str, float px, float py, string color = "")
    {
        GetInstance()._Exec(str, new Vector3(px, py), color);
    }

    //Vector3
    public static void Exec(string str, float px, float py, float pz, string color = "")
    {
        GetInstance()._Exec(str, new Vector3(px, py,pz), color);
    }

    //Vector3 or Vector2
    public static void Exec(string str, Vector3 vector, string color = "")
    {
        GetInstance()._Exec(str, vector, color);
    }

    void _Exec(string str, Vector3 vector, string color = "")
    {
        //フィールドの空いているTextを検索
        Text currentText = null;
        foreach (Text t in popTextList)
        {
            if (t.gameObject.activeInHierarchy == false)
            {
                currentText = t;
                break;
            }
        }

        if (currentText == null)
        {
            Debug.LogError("DamagePop：くっ、テキストが足りない！");
            return;
        }

        currentText.color = Util.StringToColor(color);
        currentText.text = str;
        // An overlay canvas places elements in screen pixels, so the screen point of the world
        // position can be assigned directly.
        Vector3 offset = Camera.main.WorldToScreenPoint(vector); //ワールド空間の座標のもとになる位置を画面座標で取得
        currentText.rectTransform.position = offset;
        currentText.gameObject.SetActive(true);

        StartCoroutine(PopAndVanish(currentText));
    }
    
    //ダメージを飛ばして消すやつ
    IEnumerator PopAndVanish(Text currentText)
    {
        Vector3 pos = currentText.rectTransform.position;
        //上にポップするやつ
        float currentTime = 0;
        float time = 0.5f;
        // Each phase runs a fixed 10 frames, so distance depends on frame time: at 60 frames per
        // second currentTime reaches about 0.17, moving 30 × 0.33 ≈ 10 up, then 35 × 0.33 ≈ 12
        // down; at 20 frames per second it moves the full 30 and 35.
        for (int i = 0; i < 10; ++i)
        {
            currentTime += Time.deltaTime; //１フレームの時間を足していっているだけ
            currentText.rectTransform.position = pos + new Vector3(0, 30, 0) * Mathf.Clamp01(currentTime / time); //上に移動
            yield return null;
        }

        //下にポップするやつ
        pos = currentText.rectTransform.position;
        currentTime = 0;
        for (int i = 0; i < 10; ++i)
        {
            currentTime += Time.deltaTime; //１フレームの時間を足していっているだけ
            currentText.rectTransform.position = pos + new Vector3(0, -35, 0) * Mathf.Clamp01(currentTime / time); //下に移動
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        // Deactivating returns the Text to the pool that _Exec searches.
        currentText.gameObject.SetActive(false);
    }
}
