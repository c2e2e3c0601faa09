/*
 * Builds one overlay canvas the first time it is needed, with sortingOrder 999 and a screen-sized
 * Image, and keeps it across scene loads. Every fade first stops any running coroutine and sets
 * the start colour, so the latest call always wins. A coroutine then lerps the colour over the
 * given time. Hide and Show set a colour at once with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 画面全体を覆う一枚のImageで、フェードとホワイトアウトをする。どのキャンバスよりも手前に描かれ、シーンをまたいで残る
/// </summary>
public class FadeScreen : MonoBehaviour
{
    static FadeScreen singleton = null;
    Image fadeImage;

    static FadeScreen GetInstance()
    {
        if (singleton == null)
        {
            GameObject obj = new GameObject("FadeScreen");
            Canvas canvas = obj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 999;

            GameObject imageObj = new GameObject("FadeImage");
            imageObj.transform.SetParent(obj.transform, false);
            Image image = imageObj.AddComponent<Image>();
            // The image is sized to the screen at the moment it is created.
            image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            image.color = Color.clear;

            singleton = obj.AddComponent<FadeScreen>();
            singleton.fadeImage = image;
            DontDestroyOnLoad(obj);
        }
        return singleton;
    }

    public static void FadeOut(float time)
    {
        // The fade starts from transparent black, not Color.clear, so only alpha changes. A fade
        // from clear to white would pass through grey, which is why the white fades use (1, 1, 1,
        // 0).
        GetInstance().Fade(new Color(0f, 0f, 0f, 0f), Color.black, time);
    }

    public static void FadeIn(float time)
    {
        GetInstance().Fade(Color.black, new Color(0f, 0f, 0f, 0f), time);
    }

    public static void WhiteOut(float time)
    {
        GetInstance().Fade(new Color(1f, 1f, 1f, 0f), Color.white, time);
    }

    public static void WhiteIn(float time)
    {
        GetInstance().Fade(Color.white, new Color(1f, 1f, 1f, 0f), time);
    }

    /// <summary>
    /// 指定の色ですぐに覆う
    /// </summary>
    public static void Hide(float r, float g, float b, float a)
    {
        FadeScreen fade = GetInstance();
        fade.StopAllCoroutines();
        fade.fadeImage.color = new Color(r, g, b, a);
    }

    public static void Show()
    {
        FadeScreen fade = GetInstance();
        fade.StopAllCoroutines();
        fade.fadeImage.color = Color.clear;
    }

    void Fade(Color from, Color to, float time)
    {
        StopAllCoroutines();
        fadeImage.color = from;
        StartCoroutine(FadeMotion(from, to, time));
    }

    IEnumerator FadeMotion(Color from, Color to, float time)
    {
        float currentTime = 0f;
        // A time of 0 or less skips the loop and snaps straight to the target. At 60 fps, a time
        // of 0.5 takes about 30 frames.
        while (currentTime < time)
        {
            currentTime += Time.deltaTime;
            // Clamp01 keeps the last step from overshooting when deltaTime passes the end.
            fadeImage.color = Color.Lerp(from, to, Mathf.Clamp01(currentTime / time));
            yield return null;
        }
        fadeImage.color = to;
    }
}
