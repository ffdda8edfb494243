/*
 * Stores the music and sound-effect switches and plays audio through two AudioSources on the
 * "GameSetting" object. The switches are kept as AudioConfig serialized to audio_config.xml in the
 * data directory. The first read of Instance attaches the controller to that object, routes
 * button-click and checkbox audio events to the UI effect sound, and loads the saved switches.
 * Background music changes by fading: SwitchMusic puts the new track in ReadyToPlayMusic and
 * repeats TurnDownVolumn until the volume reaches zero. At zero the new clip starts and
 * TurnUpVolumn raises it back to full. Effects share one non-looping source and play only while
 * EffectOn is true. Loaded clips are cached by path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;


/// <summary>
/// This is the data written to and read from audio_config.xml with XmlSerializer.
/// </summary>
[Serializable]
public class AudioConfig
{
    public bool MusicOn;
    public bool EffectOn;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create the object during
    /// Deserialize.
    /// </summary>
    public AudioConfig()
    {
    }
    public AudioConfig(AudioConfig sourceData)
    {
        MusicOn = sourceData.MusicOn;
        EffectOn = sourceData.EffectOn;
    }
    public AudioConfig(bool musicOn, bool effectOn)
    {
        MusicOn = musicOn;
        EffectOn = effectOn;
    }
}

public class AudioController : MonoBehaviour
{
    /// <summary>
    /// It starts with both switches on and keeps those values when no saved file content exists.
    /// </summary>
    private AudioConfig audioConfig;
    /// <summary>
    /// PlayingMusic is the path of the current or most recently chosen track. ReadyToPlayMusic
    /// holds the track waiting for a fade-out to finish, and is empty when nothing is waiting.
    /// </summary>
    private string PlayingMusic;
    private string ReadyToPlayMusic;
    private Dictionary<string, AudioClip> AudioClipList;
    /// <summary>
    /// Maps each music type to a path under MusicRootPath; the Play methods look up clips by these
    /// paths.
    /// </summary>
    private Dictionary<eMusicType, string> MusicNameList;

    public AudioController()
        : base()
    {
        audioConfig = new AudioConfig(true, true);
        PlayingMusic = string.Empty;
        ReadyToPlayMusic = string.Empty;
        AudioClipList = new Dictionary<string, AudioClip>();

        Dictionary<eMusicType, string> temp = new Dictionary<eMusicType, string>();
        temp.Add(eMusicType.DefaultMusic, RootPath.MusicRootPath + "/" + MusicDefine.defaultMusic);
        temp.Add(eMusicType.FightingMusic, RootPath.MusicRootPath + "/" + MusicDefine.fightingMusic);
        temp.Add(eMusicType.UIEffectMusic, RootPath.MusicRootPath + "/" + MusicDefine.uiEffectMusic);
        temp.Add(eMusicType.VictoryEffectMusic, RootPath.MusicRootPath + "/" + MusicDefine.victoryEffectMusic);
        temp.Add(eMusicType.LoseEffectMusic, RootPath.MusicRootPath + "/" + MusicDefine.loseEffectMusic);
        temp.Add(eMusicType.FirstSceneMusic, RootPath.MusicRootPath + "/" + MusicDefine.firstSceneMusic);
        MusicNameList = temp;
    }

    private static AudioController instance = null;
    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameController = GameObject.Find("GameSetting");

                if(gameController == null)
                {
                    Print.Ef("Cann't find gameController:{0}", new object[] { 0 });
                    gameController = new GameObject("GameSetting");
                    gameController.tag = "GameSetting";
                    gameController.AddComponent<ErrorCollect>();
                    gameController.AddComponent<GameSetting>();
                }
                
                instance = gameController.AddComponent<AudioController>();
                // These subscriptions sit inside the null check, so they are added once per
                // created instance, together with the config load.
                dfButton.ClickAudio += OnClick;
                dfCheckbox.CheckedAudio += OnChecked;
                instance.ReadConfigFromCache();
            }

            return instance;
        }
    }

    /// <summary>
    /// The music source is the first AudioSource whose ignoreListenerVolume is true; if there is
    /// none, one is added. The flag is what separates it from the effect source. Every access
    /// searches again and resets looping, so the callers in this class all reach the same
    /// component.
    /// </summary>
    public AudioSource MusicSource
    {
        get
        {
            GameObject gameController = GameObject.Find("GameSetting");

            if (gameController == null)
            {
                Print.Ef("Cann't find gameSetting:{0}", new object[] { 0 });
                gameController = new GameObject("GameSetting");
                gameController.tag = "GameSetting";
                gameController.AddComponent<ErrorCollect>();
                gameController.AddComponent<GameSetting>();
            }

            AudioSource source = null;
            AudioSource[] sources = gameController.GetComponents<AudioSource>();
            if (sources != null)
            {
                foreach (AudioSource temp in sources)
                {
                    if (temp.ignoreListenerVolume)
                    {
                        source = temp;
                        break;
                    }
                }
            }
            if (source == null)
            {
                source = gameController.AddComponent<AudioSource>();
            }
            source.ignoreListenerVolume = true;
            source.loop = true;
            return source;
        }
    }

    /// <summary>
    /// The mirror of MusicSource: the first source with ignoreListenerVolume false, set to
    /// non-looping.
    /// </summary>
    public AudioSource EffectSource
    {
        get
        {
            GameObject gameController = GameObject.Find("GameSetting");

            if (gameController == null)
            {
                Print.Ef("Cann't find gameSetting:{0}", new object[] { 0 });
                gameController = new GameObject("GameSetting");
                gameController.tag = "GameSetting";
                gameController.AddComponent<ErrorCollect>();
                gameController.AddComponent<GameSetting>();
            }

            AudioSource source = null;
            AudioSource[] sources = gameController.GetComponents<AudioSource>();
            if (sources != null)
            {
                foreach (AudioSource temp in sources)
                {
                    if (!temp.ignoreListenerVolume)
                    {
                        source = temp;
                        break;
                    }
                }
            }
            if (source == null)
            {
                source = gameController.AddComponent<AudioSource>();
            }
            source.ignoreListenerVolume = false;
            source.loop = false;
            return source;
        }
    }

    public static bool MusicOn
    {
        get { return Instance.audioConfig.MusicOn; }
        set { Instance.audioConfig.MusicOn = value; }
    }

    public static bool EffectOn
    {
        get { return Instance.audioConfig.EffectOn; }
        set { Instance.audioConfig.EffectOn = value; }
    }

    /// <summary>
    /// Clips are loaded on first use and kept. Whatever the loader returns, null included, is
    /// stored and returned on later calls without loading again.
    /// </summary>
    private AudioClip GetAudioClip(string clipName)
    {
        if (!AudioClipList.ContainsKey(clipName))
        {
            AudioClip tempClip = ResourceManager.Instance.LoadMusicResource(clipName) as AudioClip;
            AudioClipList.Add(clipName, tempClip);
        }

        return AudioClipList[clipName];
    }

    /// <summary>
    /// Pending fades are cancelled so an old fade step cannot change the volume after a new switch
    /// or stop.
    /// </summary>
    private void ClearInvoking()
    {
        if (this.IsInvoking("TurnDownVolumn"))
        {
            this.CancelInvoke("TurnDownVolumn");
        }
        if (this.IsInvoking("TurnUpVolumn"))
        {
            this.CancelInvoke("TurnUpVolumn");
        }
    }

    private void Play(string clipName)
    {
        MusicSource.clip = GetAudioClip(clipName);
        MusicSource.volume = 1f;
        MusicSource.Play();
    }

    /// <summary>
    /// Restarts PlayingMusic from the beginning at full volume, and only when the music source is
    /// idle.
    /// </summary>
    private void Resume()
    {
        if (!MusicSource.isPlaying)
        {
            Play(PlayingMusic);
        }
    }

    /// <summary>
    /// A track waiting on a fade-out is promoted to PlayingMusic, so a later Resume plays the track
    /// that was being switched to.
    /// </summary>
    private void Stop()
    {
        ClearInvoking();
        if (ReadyToPlayMusic.Length > 0)
        {
            PlayingMusic = ReadyToPlayMusic;
            ReadyToPlayMusic = string.Empty;
        }
        if (MusicSource.isPlaying)
        {
            MusicSource.Stop();
        }
    }

    /// <summary>
    /// If the requested track is already playing, this restores full volume, which cancels any
    /// fade-out in progress. If another track is playing, the volume fades down in 0.1 steps every
    /// 0.13 s, so from 1.0 the change takes about ten steps, or roughly 1.3 s. When nothing is
    /// playing, only the name is recorded, and playback begins when Resume finds the source idle.
    /// </summary>
    private void SwitchMusic(string clipName)
    {
        ClearInvoking();
        if (MusicSource.isPlaying)
        {
            if (PlayingMusic == clipName)
            {
                MusicSource.volume = 1f;
            }
            else
            {
                ReadyToPlayMusic = clipName;
                InvokeRepeating("TurnDownVolumn", 0.13f, 0.13f);
            }
        }
        else
        {
            this.PlayingMusic = clipName;
        }
    }

    private void TurnDownVolumn()
    {
        AdjustVolumn(-0.1f);
        // The exact comparison works because AdjustVolumn clamps any result at or below 0 to
        // exactly 0.
        if (MusicSource.volume == 0)
        {
            CancelInvoke("TurnDownVolumn");
            if (ReadyToPlayMusic.Length > 0)
            {
                PlayingMusic = ReadyToPlayMusic;
                ReadyToPlayMusic = string.Empty;
                Play(PlayingMusic);
                InvokeRepeating("TurnUpVolumn", 0.13f, 0.13f);
            }
            else
            {
                // This branch is reached when the volume hits zero with no track waiting.
                Stop();
            }
        }
    }

    private void TurnUpVolumn()
    {
        AdjustVolumn(0.1f);
        // As with the fade-out, the clamp in AdjustVolumn makes exactly 1 reachable, so the repeat
        // stops.
        if (MusicSource.volume == 1f)
        {
            CancelInvoke("TurnUpVolumn");
        }
    }

    /// <summary>
    /// 从xml文件中读取配置
    /// </summary>
    private void ReadConfigFromCache()
    {
        string path = Path.Combine(PathHelper.DataDir,"audio_config.xml");
        // OpenOrCreate makes an empty file when none exists. A zero-length file leaves the default
        // config in place.
        FileStream fs = new FileStream(path, FileMode.OpenOrCreate);
        if (fs.Length > 0)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AudioConfig));
            audioConfig = (AudioConfig)xmlSerializer.Deserialize(fs);
        }
        fs.Close();
    }

    /// <summary>
    /// 把配置写到xml文件中
    /// </summary>
    private void WriteConfigToCache()
    {
        string path = Path.Combine(PathHelper.DataDir,"audio_config.xml");
        // FileMode.Create truncates the file, so the new XML fully replaces the old contents.
        FileStream fs = new FileStream(path, FileMode.Create);
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(AudioConfig));
        xmlSerializer.Serialize(fs, new AudioConfig(audioConfig.MusicOn, audioConfig.EffectOn));
        fs.Close();
    }

    /// <summary>
    /// 调节音量
    /// </summary>
    /// <param name="volumnDelta">正的:振大;负的:调小</param>
    public void AdjustVolumn(float volumnDelta)
    {
        // The result is kept within 0 to 1; for example, 0.95 + 0.1 gives 1.05, which is stored as
        // 1.
        float temp = MusicSource.volume + volumnDelta;
        if (temp >= 1f)
        {
            MusicSource.volume = 1f;
        }
        else if (temp <= 0f)
        {
            MusicSource.volume = 0f;
        }
        else
        {
            MusicSource.volume = temp;
        }
    }
    
    /// <summary>
    /// The setting is saved first. Turning on restarts PlayingMusic if the source is idle; turning
    /// off cancels fades and stops playback.
    /// </summary>
    public static void TurnOnOffMusic(bool musicOn)
    {
        Instance.audioConfig.MusicOn = musicOn;
        Instance.WriteConfigToCache();
        //暂停和继续
        if (musicOn)
        {
            Instance.Resume();
        }
        else
        {
            Instance.Stop();
        }
    }

    /// <summary>
    /// Only the flag is saved here. The effect Play methods check EffectOn each time they are
    /// called.
    /// </summary>
    public static void TurnOnOffEffect(bool effectOn)
    {
        Instance.audioConfig.EffectOn = effectOn;
        Instance.WriteConfigToCache();
    }

    public static void PlayDefaultMusic()
    {
        Instance.SwitchMusic(Instance.MusicNameList[eMusicType.DefaultMusic]);
    }

    public static void PlayFightingMusic()
    {
        Instance.SwitchMusic(Instance.MusicNameList[eMusicType.FightingMusic]);
    }

    public static void PlayUIEffectMusic()
    {
        if (EffectOn)
        {
            // All effects share one source, so assigning a new clip and calling Play cuts off any
            // effect still playing.
            Instance.EffectSource.clip = Instance.GetAudioClip(Instance.MusicNameList[eMusicType.UIEffectMusic]);
            Instance.EffectSource.playOnAwake = false;
            Instance.EffectSource.Play();
        }
    }

    public static void PlayFirstSceneMusic()
    {
        Instance.SwitchMusic(Instance.MusicNameList[eMusicType.FirstSceneMusic]);
    }

    public static void PlayVictoryEffectMusic()
    {
        if (EffectOn)
        {
            Instance.EffectSource.clip = Instance.GetAudioClip(Instance.MusicNameList[eMusicType.VictoryEffectMusic]);
            Instance.EffectSource.playOnAwake = false;
            Instance.EffectSource.Play();
        }
    }

    public static void PlayLoseEffectMusic()
    {
        if (EffectOn)
        {
            Instance.EffectSource.clip = Instance.GetAudioClip(Instance.MusicNameList[eMusicType.LoseEffectMusic]);
            Instance.EffectSource.playOnAwake = false;
            Instance.EffectSource.Play();
        }
    }

    /// <summary>
    /// This is hooked to dfButton.ClickAudio in Instance, so every button click plays the UI effect
    /// while effects are on.
    /// </summary>
    public static void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        PlayUIEffectMusic();
    }

    public static void OnChecked(dfControl control, bool bChecked)
    {
        PlayUIEffectMusic();
    }
}
