/*
 * A single object, kept across scenes and created on first use, plays BGM and sound effects from
 * Resources/Sound. BGM uses one looping source. Effects with a negative channel overlap on one
 * shared source, while each numbered channel gets its own source that is added on demand. Volume
 * levels are kept so that new channels start at the current effect level.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// BGMと効果音。シーンをまたいで一つだけ存在する。音はResources/Sound/から読み込む
/// </summary>
public class Sound : MonoBehaviour
{
    static Sound singleton = null;

    public float bgmVolumeLevel = 1f;
    public float seVolumeLevel = 1f;

    AudioSource bgmSource;
    AudioSource oneShotSource;
    // チャンネル指定の効果音。チャンネルごとに前の音を差し替える
    List<AudioSource> seChannels = new List<AudioSource>();

    public static Sound GetInstance()
    {
        if (singleton == null)
        {
            GameObject obj = new GameObject("Sound");
            singleton = obj.AddComponent<Sound>();
            DontDestroyOnLoad(obj);
        }
        return singleton;
    }

    void Awake()
    {
        // Awake runs when GetInstance adds the component, so both sources exist before any static
        // call uses them.
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.loop = true;
        oneShotSource = gameObject.AddComponent<AudioSource>();
    }

    static AudioClip LoadClip(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip == null)
        {
            Debug.LogError("Resources/Sound/ に " + name + " が見つかりません。");
        }
        return clip;
    }

    /// <summary>
    /// 同じ曲が流れている間はそのまま続ける
    /// </summary>
    public static void PlayBGM(string name)
    {
        GetInstance()._PlayBGM(name);
    }
    void _PlayBGM(string name)
    {
        AudioClip clip = LoadClip(name);
        if (clip == null) return;
        // The same clip, still playing, is left alone. The same clip after it has stopped is
        // started again from the beginning.
        if (bgmSource.clip == clip && bgmSource.isPlaying) return;
        bgmSource.clip = clip;
        bgmSource.volume = bgmVolumeLevel;
        bgmSource.Play();
    }

    public static void StopBGM()
    {
        GetInstance().bgmSource.Stop();
    }

    /// <summary>
    /// channel が -1 なら重ねて鳴らし、0以上ならそのチャンネルの音を差し替える
    /// </summary>
    public static void PlaySE(string name, int channel = -1)
    {
        GetInstance()._PlaySE(name, channel);
    }
    void _PlaySE(string name, int channel)
    {
        AudioClip clip = LoadClip(name);
        if (clip == null) return;
        if (channel < 0)
        {
            oneShotSource.PlayOneShot(clip);
            return;
        }
        // Channels are added up to the one asked for. Asking for channel 2 with none yet creates
        // three sources, each at the current effect volume.
        while (seChannels.Count <= channel)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.volume = seVolumeLevel;
            seChannels.Add(source);
        }
        // Setting the clip and calling Play replaces whatever that channel was playing.
        seChannels[channel].clip = clip;
        seChannels[channel].Play();
    }

    public static void SetBgmVolume(float volume)
    {
        Sound sound = GetInstance();
        sound.bgmVolumeLevel = volume;
        sound.bgmSource.volume = volume;
    }

    public static void SetSeVolume(float volume)
    {
        Sound sound = GetInstance();
        sound.seVolumeLevel = volume;
        // The effect volume reaches both the shared one-shot source and every existing channel.
        sound.oneShotSource.volume = volume;
        foreach (AudioSource source in sound.seChannels)
        {
            source.volume = volume;
        }
    }
}
