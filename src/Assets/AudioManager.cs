/*
 * Plays sound effects and looping background music through two Unity AudioSources, which are
 * reached through the static Instance. Effect clips are loaded from Resources on first use and
 * cached by path. A per-path countdown stops "unique" effects from overlapping, and Update ticks
 * it down. Volume settings come from the player's stored preferences, and fade-outs run as
 * coroutines that can chain into the next track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so it is null before this component has started.
    /// </summary>
    public static AudioManager Instance;

    public AudioSource SEObj;
    public AudioSource BGMObj;

    public float bgmVolume;
    public float seVolume;

    /// <summary>
    /// Maps an effect path to the seconds left before that same path may play again through the
    /// unique methods.
    /// </summary>
    Dictionary<string, float> playingUniqueSEPathes;
    /// <summary>
    /// Cache of loaded effect clips keyed by path relative to "sound/SE/", shared by all the SE
    /// methods.
    /// </summary>
    Dictionary<string, AudioClip> clips;

    string currentBGM;
    public string CurrentBgm { get { return currentBGM; } }

    void Start () {

        Instance = this;

        clips = new Dictionary<string, AudioClip>();
        playingUniqueSEPathes = new Dictionary<string, float>();

        seVolume = 0.5f;
    }

    /// <summary>
    /// Reads the "bgm" and "se" strings from the user preferences and parses them. A missing key is
    /// first stored as "0.5", so both keys exist after this runs.
    /// </summary>
    public void ReloadSettings()
    {
        if(PlayerData.Instance.user.ContainsKey("bgm"))
        {
            bgmVolume = float.Parse(PlayerData.Instance.user["bgm"]);
        }
        else
        {
            PlayerData.Instance.user.Add("bgm", "0.5");
            bgmVolume = float.Parse(PlayerData.Instance.user["bgm"]);
        }

        if (PlayerData.Instance.user.ContainsKey("se"))
        {
            seVolume = float.Parse(PlayerData.Instance.user["se"]);
        }
        else
        {
            PlayerData.Instance.user.Add("se", "0.5");
            seVolume = float.Parse(PlayerData.Instance.user["se"]);
        }
    }

    /// <summary>
    /// Sets the raw source volume without scaling by bgmVolume.
    /// </summary>
    public void ApllyBgmVolume(float vol)
    {
        if (BGMObj)
        {
            BGMObj.volume = vol;
        }
    }

    /// <summary>
    /// The caller's volume is multiplied by the global seVolume, e.g. 0.8 × 0.5 plays at 0.4.
    /// </summary>
    public void PlaySE(string path, float volume = 1.0f)
    {
        if (clips.ContainsKey(path))
        {
            SEObj.PlayOneShot(clips[path], volume * seVolume);
        }
        else
        {
            AudioClip clip = Resources.Load("sound/SE/"+path) as AudioClip;
            SEObj.PlayOneShot(clip, volume * seVolume);

            clips.Add(path, clip);
        }
    }

    public void PlaySE3D(string path, AudioSource audioSource, float distance,float volume = 1.0f)
    {
        // Applied before playing, so the given source keeps this range for its later sounds too.
        audioSource.maxDistance = distance;

        if (clips.ContainsKey(path))
        {
            audioSource.PlayOneShot(clips[path], volume * seVolume);
        }
        else
        {
            AudioClip clip = Resources.Load("sound/SE/" + path) as AudioClip;
            audioSource.PlayOneShot(clip, volume * seVolume);

            clips.Add(path, clip);
        }
    }

    /// <summary>
    /// Ignored while the same path is still counting down. A successful play locks the path for 0.1
    /// seconds.
    /// </summary>
    public void PlaySEUnique(string path, float volume = 1.0f)
    {
        if (playingUniqueSEPathes.ContainsKey(path))
        {
            return;
        }
        else
        {
            AudioClip clip = null;
            if (clips.ContainsKey(path))
            {
                clip = clips[path];
            }
            else
            {
                clip = Resources.Load("sound/SE/" + path) as AudioClip;
                clips.Add(path, clip);
            }
            SEObj.PlayOneShot(clip, volume * seVolume);

            playingUniqueSEPathes.Add(path, 0.1f);
        }
    }

    /// <summary>
    /// Same as PlaySEUnique, but the lockout lasts the caller's duration and plays on the given
    /// positional source.
    /// </summary>
    public void PlaySEUnique3D(string path,AudioSource audioSource,float distance,float duration ,float volume = 1.0f)
    {
        if (playingUniqueSEPathes.ContainsKey(path))
        {
            return;
        }
        else
        {
            AudioClip clip = null;
            if (clips.ContainsKey(path))
            {
                clip = clips[path];
            }
            else
            {
                clip = Resources.Load("sound/SE/" + path) as AudioClip;
                clips.Add(path, clip);
            }

            audioSource.maxDistance = distance;
            audioSource.PlayOneShot(clip, volume * seVolume);

            playingUniqueSEPathes.Add(path, duration);
        }
    }

    public void PlayBGM( string path ,float volume)
    {
        BGMObj.volume = volume * bgmVolume;
        // The volume is updated on every call, but the clip is only reloaded and restarted when
        // the path changes.
        if (currentBGM != path)
        {
            AudioClip clip = Resources.Load("sound/BGM/" + path) as AudioClip;
            BGMObj.clip = clip;
            BGMObj.loop = true;
            BGMObj.Play();
            currentBGM = path;
        }
    }

    /// <summary>
    /// Calling again with the playing path pauses it and clears currentBGM, so a third call reloads
    /// the track and starts it from the beginning.
    /// </summary>
    public void PlayBGMToglle(string path , float volume)
    {
        BGMObj.volume = volume * bgmVolume;
        if (currentBGM != path)
        {
            AudioClip clip = Resources.Load("sound/BGM/" + path) as AudioClip;
            BGMObj.clip = clip;
            BGMObj.loop = true;
            BGMObj.Play();
            currentBGM = path;
        }
        else
        {
            BGMObj.Pause();
            currentBGM = null;
        }
    }

    public void StopBGM()
    {
        currentBGM = null;
        BGMObj.Stop();
    }

    public void PauseBGM()
    {
        if (BGMObj == null) return;
        BGMObj.Pause();
    }
    public void ResumeBGM()
    {
        if (BGMObj == null) return;
        BGMObj.Play();
    }

    public void FadeOutBGM(float duration)
    {
        StartCoroutine(FadeOutCoroutine(duration));
    }

    public void FadeOutAndNext(float duration,string nextBGMPath ,float nextVoume)
    {
        // Set before the fade so that other calls already treat the next track as current.
        currentBGM = nextBGMPath;
        StartCoroutine(FadeOutCoroutine(duration,nextBGMPath,nextVoume));
    }

    void Update()
    {
        if(playingUniqueSEPathes != null && playingUniqueSEPathes.Count > 0)
        {
            // Keys are copied first because entries are changed and removed inside the loop, which
            // would break direct enumeration of the dictionary.
            List<string> keys = new List<string>(playingUniqueSEPathes.Keys);

            for(int i=0;i<keys.Count;i++)
            {
                playingUniqueSEPathes[keys[i]] -= Time.deltaTime;
                if (playingUniqueSEPathes[keys[i]] <= 0)
                {
                    playingUniqueSEPathes.Remove(keys[i]);
                }
            }
        }
    }

    // 徐々に音量を下げて音を止める
    IEnumerator FadeOutCoroutine(float _duration ,string next = "" ,float volume = 1.0f)
    {
        float duration = _duration;
        
        if (BGMObj != null)
        {
            while (duration > 0f)
            {
                // Each 0.1 s step lowers the volume by 0.1/_duration, e.g. a duration of 2 gives
                // 20 steps of 0.05.
                duration -= 0.1f;
                BGMObj.volume -= 0.1f / _duration;

                yield return new WaitForSeconds(0.1f);
            }

            // Volume is restored before stopping so that the next track does not start silent.
            BGMObj.volume = bgmVolume;
            StopBGM();
        }

        // The default empty string means no follow-up track.
        if( next != "")
        {
            PlayBGM(next, volume);
        }
    }

}
