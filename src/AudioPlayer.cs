/*
 * Plays background music and sound effects through audio sources that Awake attaches to this
 * object: two music slots and three effect slots. Effect clips are loaded by LoadSounds into a
 * list, and the SE enum's numeric value indexes that list. Music and effects are each gated by a
 * public flag, and both flags start false, so nothing is heard until a caller sets musicOn or
 * soundOn to true.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 音源再生。
/// シーンロード後にLoadSoundsを呼ぶこと。
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    void Awake()
    {
        musicOn = false;
        soundOn = false;

        // Slot indices are fixed here: music uses 0–1 and effects use 0–2. Any src outside these
        // ranges makes the list indexer throw ArgumentOutOfRangeException.
        musicSources = new List<AudioSource>() {
            gameObject.AddComponent<AudioSource>(),
            gameObject.AddComponent<AudioSource>(),
        };
        soundSources = new List<AudioSource>() {
            gameObject.AddComponent<AudioSource>(),
            gameObject.AddComponent<AudioSource>(),
            gameObject.AddComponent<AudioSource>(),
        };
        soundClips = new List<AudioClip>();
    }

    /// <summary>
    /// Appends 29 clips, one per SE member, in the enum's declaration order, because Play looks a
    /// clip up by (int)se; inserting or reordering an entry here or in SE shifts every later sound.
    /// A second call appends another 29, and lookups keep using the first set.
    /// </summary>
    public void LoadSounds()
    {
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/1_C_180626"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/2_C_180626"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/3_C_180626"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/4_A_180626"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/5_A_horu_ochiru_180720"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/5_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/6_G_180719"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/7_G_180719"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/8_G_180719"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/9_A_big1"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/10_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/11_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/12_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/13_A_ver2"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/13_B_ver2"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/13_C_ver2"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/14_D_big1"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/15_B_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/16_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/17_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/18_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/20_D_180710"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/21_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/22_A_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/22_B_180705"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/23_B_180719"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/26_A_2"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/27_A_2"));
        soundClips.Add(Resources.Load<AudioClip>("Audio/SE/28_A_180719"));
    }

    /// <summary>音楽の再生</summary>
    /// <param name="bgm">再生するAudioClip</param>
    /// <param name="loop">ループ再生するかどうか</param>
    /// <param name="src">再生スロット</param>
    public void Play(AudioClip bgm, bool loop = true, int src = 0)
    {
        if(!musicOn)
        {
            return;
        }
        // The clip is swapped on the chosen slot, so a new call replaces whatever that slot was
        // playing.
        musicSources[src].clip = bgm;
        musicSources[src].loop = loop;
        musicSources[src].Play();
    }

    /// <summary>効果音の再生</summary>
    /// <param name="se">再生するAudioClip</param>
    /// <param name="src">再生スロット</param>
    public void Play(SE se, int src = 0)
    {
        if (!soundOn)
        {
            return;
        }

        // PlayOneShot layers clips on one source, so repeated effects on the same slot overlap
        // rather than cut each other off.
        soundSources[src].PlayOneShot(soundClips[(int)se]);
    }

    /// <summary>指定位置（左右）から効果音の再生</summary>
    /// <param name="se">再生するAudioClip</param>
    /// <param name="pan">再生する左右位置</param>
    public void PlayPanned(SE se, float pan)
    {
        if (!soundOn)
        {
            return;
        }

        // Slot 2 is reserved for panned playback. Its panStereo value stays set afterwards, so
        // later Play(se, 2) calls keep the same left/right position.
        AudioSource source = soundSources[2];
        // Unity clamps panStereo to -1 (full left) through 1 (full right).
        source.panStereo = pan;
        source.PlayOneShot(soundClips[(int)se]);
    }

    public void PlayOne(SE se1, SE se2, int src = 0)
    {
        // Each clip has a 50% chance.
        if(Random.Range(0.0f, 1.0f) < 0.5f)
        {
            Play(se1, src);
        }
        else
        {
            Play(se2, src);
        }
    }

    public void PlayOne(SE se1, SE se2, SE se3, int src = 0)
    {
        // The first check gives se1 a 33% chance. Otherwise a fresh draw splits the remaining 67%
        // evenly, so se2 and se3 each get about 33.5%.
        if (Random.Range(0.0f, 1.0f) < 0.33f)
        {
            Play(se1, src);
        }
        else if (Random.Range(0.0f, 1.0f) < 0.5f)
        {
            Play(se2, src);
        }
        else
        {
            Play(se3, src);
        }
    }

    /// <summary>効果音停止</summary>
    public void StopSound(int src = 0)
    {
        // Stopping is not gated by soundOn or musicOn, so sources can be silenced after a flag is
        // switched off.
        soundSources[src].Stop();
    }

    /// <summary>音楽の停止</summary>
    public void StopMusic(int src = 0)
    {
        musicSources[src].Stop();
    }

    public void PauseMusic(int src = 0)
    {
        if (!musicOn)
        {
            return;
        }

        // Pause only applies while the slot is playing, so pausing a stopped slot does nothing.
        if (IsMusicPlaying(src))
        {
            musicSources[src].Pause();
        }
    }

    public void ResumeMusic(int src = 0)
    {
        if (!musicOn)
        {
            return;
        }

        // No playing check is made here.
        musicSources[src].UnPause();
    }

    public void SetMusicVolume(float volume, int src = 0)
    {
        if (!musicOn)
        {
            return;
        }

        // The volume is applied only while the slot is playing. A value set on a stopped slot is
        // dropped and does not carry over to the next Play call.
        if (IsMusicPlaying(src))
        {
            musicSources[src].volume = volume;
        }
    }

    public bool IsMusicPlaying(int src = 0)
    {
        return musicSources[src].isPlaying;
    }

    
    /// <summary>
    /// 効果音リスト
    /// </summary>
	public enum SE
    {
        /// <summary>
        /// The member order must match the load order in LoadSounds.
        /// </summary>
        Dig,
        DigBreak,
        DigDemolish,
        Sidestep,
        Start,
        Land,
        HaniwaGetCoinS,
        HaniwaGetCoinM,
        HaniwaGetCoinL,
        Jet,
        HaniwaCutInAppear,
        HaniwaCutInSidestep,
        HaniwaCutInFix,
        HaniwaCutInFanfare,
        HaniwaCutInFanfare2,
        HaniwaCutInFanfare3,
        Tap,
        SkillAppear,
        SkillExtraStrength,
        SkillTimeFreeze,
        SkillTelekinesis,
        LevelUp,
        Applause,
        CarpenterUnlockNextAreaA,
        CarpenterUnlockNextAreaB,
        CarpenterUnlockNextArea2,
        FeverShout1,
        FeverShout2,
        RouletteSpin
    }

    // ---設定変数---
    // BGMを鳴らすかどうか
    public bool musicOn;
    // SEを鳴らすかどうか
    public bool soundOn;
    // 音楽ソース
    List<AudioSource> musicSources;
    // 効果音ソース
    List<AudioSource> soundSources;
    // SEのロード
    List<AudioClip> soundClips;
}
