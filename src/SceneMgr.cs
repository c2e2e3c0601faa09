/*
 * Keeps one persistent scene loader that fades the screen out, shows a loading canvas, resets
 * units and loads a scene asynchronously before optionally fading back in. Unity runs GetInstance
 * before the first scene loads, so the manager prefab exists from the start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneMgr : MonoBehaviour
{
    [SerializeField]
    GameObject nowLoadCanvas;
    static SceneMgr singleton = null;
    AsyncOperation _async;


    [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static SceneMgr GetInstance()
    {
        if (singleton == null)
        {
            GameObject manager = Resources.Load<GameObject>("Prefabs/System/SceneManager");
            // Instantiate triggers Awake, which stores the new object in singleton.
            Instantiate(manager);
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
        gameObject.name = "Scene Manager";
        nowLoadCanvas.SetActive(false);
    }

    public static void LoadSceneAnync(string sceneName, float fadeTime = 0.5f, bool isFadeIn = true)
    {
        GetInstance()._LoadSceneAnync(sceneName, fadeTime, isFadeIn);
    }

    void _LoadSceneAnync(string sceneName, float fadeTime = 0.5f, bool isFadeIn = true)
    {
        StartCoroutine(LoadingAsync(sceneName, fadeTime, isFadeIn));
    }

    IEnumerator LoadingAsync(string sceneName, float fadeTime = 0.5f, bool isFadeIn = true)
    {
        FadeScreen.FadeOut(fadeTime);
        // Waiting the fade time lets the fade-out finish before the loading canvas appears.
        yield return new WaitForSeconds(fadeTime);

        nowLoadCanvas.SetActive(true);
        Talk.WindowSetActive(false);
        UnitMgr.EscapeAll(Unit3D.uParty.Ally);
        UnitMgr.FullRecoverAll(Unit3D.uParty.Ally);
        UnitMgr.DestroyAll(Unit3D.uParty.Enemy);

        _async = SceneManager.LoadSceneAsync(sceneName);
        // With activation held back, Unity stops progress at 0.9 once loading is done; the loop
        // waits for that, and the scene switches only after activation is allowed.
        _async.allowSceneActivation = false;
        while (_async.progress < 0.9f)
        {
            yield return 0;
        }

        _async.allowSceneActivation = true;
        yield return _async;

        nowLoadCanvas.SetActive(false);
        if (isFadeIn)
        {
            FadeScreen.FadeIn(fadeTime);
        }
    }
}
