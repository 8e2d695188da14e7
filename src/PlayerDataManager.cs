/*
 * Singleton that survives scene loads and holds player lives, score, difficulty, settings and
 * handicaps, loading saved values from a binary file in Awake. While auto-increment runs and no
 * menu is open, CurrentDifficulty grows every frame by a step that itself grows, capped at 100.
 * Stopping the run, or loading a level, blends the reached difficulty into PersistantDifficulty.
 * LoadGame and SaveGame share one field order after a nine-character header: persistent
 * difficulty, four settings flags, then two handicap flags. Lives, score and weapon stats are not
 * stored in the file.
 */
using UnityEngine;
using System.IO;

public class PlayerDataManager : MonoBehaviour {

    #region Version Constants

    /// <summary>
    /// The header literal in LoadGame and SaveGame ends with these same two characters.
    /// </summary>
    public const char VersionFirstChar = '1';
    public const char VersionSecondChar = '0';

    #endregion

    #region Singleton Management

    private static PlayerDataManager instance = null;

    /// <summary>
    /// Same lookup chain as MenuManager.Instance: the cached instance, then a scene object named
    /// "PlayerDataManager", then the Managers/PlayerDataManager resource prefab.
    /// </summary>
    public static PlayerDataManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject s = GameObject.Find("PlayerDataManager");
                if (s == null)
                {
                    GameObject n = Instantiate(Resources.Load("Managers/PlayerDataManager")) as GameObject;
                    instance = n.GetComponent<PlayerDataManager>();
                }
                else
                {
                    instance = s.GetComponent<PlayerDataManager>();
                }
            }

            return instance;
        }
    }

    public static bool InstanceExists
    {
        get
        {
            return (instance != null);
        }
    }

    #endregion

    #region Player Constants

    /// <summary>
    /// Starting PlayerStats values, which ResetSaveData restores.
    /// </summary>
    public const float defaultRateOfFire = 0.2f;
    public const float defaultWeaponSpread = 10f;
    public const float defaultBulletLifetime = 1f;

    #endregion

    #region Private Members

    /// <summary>
    /// These start at 5 here, but ResetSaveData sets both to 10.
    /// </summary>
    public int PlayerTotalLives = 5;
    public int PlayerLivesLeft = 5;

    /// <summary>
    /// The increment step starts at 0.001 in StartAutoDifficultyIncrement and is multiplied by
    /// 1.0001 each running frame.
    /// </summary>
    private bool AutoIncrementDifficulty = false;
    private float DifficultyIncrementer = 0.0f;

    /// <summary>
    /// File name under Application.persistentDataPath, used when LoadSavedDataLocation is empty.
    /// </summary>
    private const string DefaultSavedDataLocation = "SavedGame.dat";

    /// <summary>
    /// Rate Of Fire, Weapon Spread, Bullet Lifetime
    /// </summary>
    public PlayerStats playerStats;
    /// <summary>
    /// PlayerStats is a struct, so edits must go through this field; editing a local copy leaves
    /// the stored stats unchanged.
    /// </summary>
    public Settings playerSettings;
    public Handicaps playerHandicaps;
    #endregion

    #region Public Members
    public int scoreToAdd;
    public uint PlayerScore = 0;
    public ulong PlayerTotalScore = 0;

    /// <summary>
    /// When empty, the default path is used; any other value is the full path for both loading and
    /// saving.
    /// </summary>
    public string LoadSavedDataLocation = string.Empty;

    public float CurrentDifficulty = 1f;
    /// <summary>
    /// Starting difficulty for each auto-increment run and the only difficulty value saved;
    /// ResetSaveData restores it to 15.
    /// </summary>
    public float PersistantDifficulty = 15f;
    #endregion

    void Awake()
    {
        #region Singleton Management
        // A second copy destroys itself, so the first instance to wake becomes the shared one.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        } else
            instance = this;

        DontDestroyOnLoad(this.gameObject);
        #endregion

        // The Settings constructor derives its defaults from the current quality level.
        playerStats = new PlayerStats(defaultRateOfFire, defaultWeaponSpread, defaultBulletLifetime);

        playerSettings = new Settings();
        playerHandicaps = new Handicaps();

        // Runs after the defaults are built, so saved values replace them; if the file is missing
        // or unreadable, the defaults stay.
        LoadGame();
        
    }

    void Update()
    {
        // Pauses while any menu is open. The step reaches its 0.03 cap after about
        // ln(30)/ln(1.0001) ≈ 34,000 running frames, so growth depends on frame rate.
        if (AutoIncrementDifficulty && !MenuManager.Instance.MenusActive && CurrentDifficulty < 100f)
        {
            CurrentDifficulty += DifficultyIncrementer;
            DifficultyIncrementer *= 1.0001f;

            if (DifficultyIncrementer > 0.03f)
                DifficultyIncrementer = 0.03f;
        }

        // The last addition can overshoot, for example 99.99 + 0.03 = 100.02, which is then
        // clamped to 100.
        if (CurrentDifficulty > 100f)
        {
            CurrentDifficulty = 100f;
            Debug.LogWarning("Difficulty hit 100! Forced world increase?");
        }
    }

    #region Save/Load Functions

    public void LoadGame()
    {
        string datapath = LoadSavedDataLocation;
        if (datapath == string.Empty)
        {
            datapath = Application.persistentDataPath + @"/" + DefaultSavedDataLocation;
        }

        // With no file, nothing is read and every field keeps its default.
        if (File.Exists(datapath))
        {
            bool HasReadSomeData = false;
            try
            {
             
                using (FileStream fs = File.OpenRead(datapath))
                {
                    
                    using (BinaryReader br = new BinaryReader(fs))
                    {   
                        // A mismatched character throws, and the exception is caught below,
                        // leaving every field at its default.
                        char[] header = {'S', 'Y', 'N', 'C', 'S', 'A', 'V', '1', '0' };
                        char[] actualHeader = br.ReadChars(header.Length);
                        for (int i = 0; i < actualHeader.Length; i++)
                        {
                            if (actualHeader[i] != header[i])
                                throw new System.Exception("Incorrect header format");
                        }

                        // Past this point an exception leaves the earlier fields loaded and the
                        // later ones at their defaults.
                        HasReadSomeData = true;

                        // Must match SaveGame's write order exactly: one float, then six booleans
                        // of one byte each.
                        PersistantDifficulty = br.ReadSingle();

                        // Assigning through the properties raises the matching Settings events.
                        playerSettings.UseDeferred = br.ReadBoolean();
                        playerSettings.UseAntiAliasing = br.ReadBoolean();
                        playerSettings.MusicEnabled = br.ReadBoolean();
                        playerSettings.SoundEffectsEnabled = br.ReadBoolean();

                        playerHandicaps.SlowMotion = br.ReadBoolean();
                        playerHandicaps.Zoom = br.ReadBoolean();

                    }
                }
            }
            catch(System.Exception e)
            {
                Debug.LogError("Attempt to read save file resulted in an Exception: " + e.Message);
                if (HasReadSomeData)
                    Debug.LogError("Exception occurred after reading some data from the save file.");
            }

        }
    }

    public void SaveGame()
    {
        string datapath = LoadSavedDataLocation;
        if (datapath == string.Empty)
        {
            datapath = Application.persistentDataPath + @"/" + DefaultSavedDataLocation;
        }

        try
        {
            using (FileStream fs = File.OpenWrite(datapath))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    char[] header = {'S', 'Y', 'N', 'C', 'S', 'A', 'V', '1', '0' };
                    bw.Write(header);
                    // Saving also refills lives to PlayerTotalLives.
                    PlayerLivesLeft = PlayerTotalLives;
                    bw.Write(PersistantDifficulty);

                    bw.Write(playerSettings.UseDeferred);
                    bw.Write(playerSettings.UseAntiAliasing);
                    bw.Write(playerSettings.MusicEnabled);
                    bw.Write(playerSettings.SoundEffectsEnabled);

                    bw.Write(playerHandicaps.SlowMotion);
                    bw.Write(playerHandicaps.Zoom);
                }
            }
        }
        catch(System.Exception e)
        {
            Debug.LogError("Attempt to save file resulted in an Exception: " + e.Message);
        }
    }

    /// <summary>
    /// Resets score, lives, difficulty and stats in memory, then saves; settings and handicaps are
    /// saved as they currently are.
    /// </summary>
    public void ResetSaveData()
    {
        PlayerTotalScore = 0;
        PlayerTotalLives = 10;
        PlayerLivesLeft = 10;

        PersistantDifficulty = 15;

        playerStats.bulletLifetime = defaultBulletLifetime;
        playerStats.rateOfFire = defaultRateOfFire;
        playerStats.weaponSpread = defaultWeaponSpread;

        SaveGame();
    }

    #endregion

    #region Difficulty Modification Functions

    /// <summary>
    /// Each run starts from the saved difficulty with the step reset to 0.001.
    /// </summary>
    public void StartAutoDifficultyIncrement()
    {
        Debug.Log("Setting starting difficulty to: " + PersistantDifficulty);
        CurrentDifficulty = PersistantDifficulty;
        AutoIncrementDifficulty = true;
        DifficultyIncrementer = 0.001f;
    }

    public void StopAutoDifficultyIncrement()
    {
        // Prevents a second stop, such as the one from OnLevelWasLoaded, from blending again.
        if (!AutoIncrementDifficulty)
            return;

        AutoIncrementDifficulty = false;

        // Weighted 3:1 toward the old value: a persistent 20 and a reached 60 give 15 + 15 = 30.
        PersistantDifficulty = (PersistantDifficulty * 0.75f) + (CurrentDifficulty * 0.25f);
        Debug.Log("New persistant difficulty rating: " + PersistantDifficulty);
    }

    public void ResetAutoDifficultyIncrement()
    {
        // Restarts the step's growth without changing CurrentDifficulty.
        DifficultyIncrementer = 0.001f;
    }

    #endregion
    public void OnLevelWasLoaded()
    {
        StopAutoDifficultyIncrement();
    }

    public struct PlayerStats
    {
        public float rateOfFire;
        public float weaponSpread;
        public float bulletLifetime;

        public PlayerStats(float RateOfFire, float WeaponSpread, float BulletLifetime)
        {
            rateOfFire = RateOfFire;
            weaponSpread = WeaponSpread;
            bulletLifetime = BulletLifetime;
        }
    }

    /// <summary>
    /// Each setter stores its value and then raises its event, except UseAntiAliasing, which raises
    /// none.
    /// </summary>
    public class Settings
    {
        public event System.Action OnDeferredSettingChanged;
        public event System.Action OnMusicSettingChanged;
        public event System.Action OnSoundEffectSettingChanged;
        public event System.Action<int> OnMouseSensitivityChanged;

        private bool useDeferred;
        public bool UseDeferred
        {
            get { return useDeferred; }
            set { useDeferred = value; if (OnDeferredSettingChanged != null) OnDeferredSettingChanged(); }
        }

        private bool useAntiAliasing;
        public bool UseAntiAliasing
        {
            get { return useAntiAliasing; }
            set { useAntiAliasing = value; }
        }

        private bool musicEnabled;
        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set { musicEnabled = value; if (OnMusicSettingChanged != null) OnMusicSettingChanged(); }
        }
        private bool soundEffectsEnabled;
        public bool SoundEffectsEnabled
        {
            get { return soundEffectsEnabled; }
            set { soundEffectsEnabled = value; if (OnSoundEffectSettingChanged != null) OnSoundEffectSettingChanged(); }
        }

        private int mouseSensitivity;
        public int MouseSensitivity
        {
            get { return mouseSensitivity; }
            set { mouseSensitivity = value; if (OnMouseSensitivityChanged != null) OnMouseSensitivityChanged(value); }
        }

        public float MouseSensitivityFloat
        {
            get
            {
                // Maps an index from 0 to 5 to a multiplier: the default of 3 gives 1f, and any
                // index outside 0 to 5 throws IndexOutOfRangeException.
                float[] values = { 0f, 0.25f, 0.50f, 1f, 1.5f, 2f };
                return values[mouseSensitivity];
            }
        }

        public Settings()
        {
            int currentQualityLevel = QualitySettings.GetQualityLevel();
            // Quality level 4 is treated as 2. Any level above 2 enables deferred rendering, and
            // only level 3 also enables anti-aliasing. For example, level 5 turns deferred on and
            // anti-aliasing off, while level 4 becomes 2 and turns both off.
            if(currentQualityLevel == 4) //Custom quality level?
            {
                currentQualityLevel = 2; //Go back to "normal"
            }

            UseDeferred = (currentQualityLevel > 2 ? true : false);
            UseAntiAliasing = (currentQualityLevel == 3 ? true : false);
            
            // These are assigned through the fields, so no events fire.
            musicEnabled = true;
            soundEffectsEnabled = true;
            mouseSensitivity = 3; //3 is default sensetivity
        }

    }

    public class Handicaps
    {
        public bool Zoom;
        public bool SlowMotion;

        /// <summary>
        /// Both handicaps start enabled until LoadGame reads the saved flags.
        /// </summary>
        public Handicaps()
        {
            Zoom = true;
            SlowMotion = true;
        }
    }
}
