/*
 * Keeps the game's persistent settings and stage list in ObscuredPrefs, and loads or saves maze
 * layouts as JSON. Most tunable values are read lazily: the first read of a missing key seeds it
 * from the injected PlayerSettings, and RemoteSettings values later overwrite the stored key.
 * Initialize parses the comma-separated stage list into a list of maze sizes, and _SetStageIdx
 * works out which file of that size each stage loads. GetMazeDataFromFile relies on both lists
 * being built from the same stage list. A successful remote update can replace the stage list at
 * runtime and rebuilds both lists.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Zenject;

/// <summary>
/// Bound as a singleton and as IInitializable, so Zenject calls Initialize after injection; the
/// StageList getter used there needs _playerSettings to be injected already.
/// </summary>
public class DataManager : IInitializable
{
    #region Inject
    [Inject]
    private FileDataHandler _fileDataHandler;
    [Inject]
    private PlayerSettings _playerSettings;
    #endregion Inject

    #region Properties
    #region Public

    // Variable
    public string StageList
    {
        // Writing only updates the stored string and does not rebuild _stageList or the index
        // lists. A write takes effect in memory only when it is followed by parsing and
        // _SetStageIdx, as the remote update does.
        set
        {
            ObscuredPrefs.SetString("stageList", value);
        }
        // On the first read with no stored key, the default list from PlayerSettings is written
        // and then read back, so the stored value is what gets returned from then on.
        get
        {
            if (!ObscuredPrefs.HasKey("stageList"))
                ObscuredPrefs.SetString("stageList", _GetDefaultStageString());
            return ObscuredPrefs.GetString("stageList");
        }
    }
    public string UserKey
    {
        set
        {
            ObscuredPrefs.SetString("userKey", value);
        }
        get
        {
            // A missing user key is stored as the literal "default" rather than left unset.
            if (!ObscuredPrefs.HasKey("userKey"))
                ObscuredPrefs.SetString("userKey", "default");
            return ObscuredPrefs.GetString("userKey");
        }
    }
    public int InterstitialInterval
    {
        set
        {
            ObscuredPrefs.SetInt("interstitialInterval", value);
        }
        get
        {
            // Seeds the key from PlayerSettings on the first read. After that, changing
            // PlayerSettings no longer affects this value; only the setter or a remote update
            // does. The other properties with the same HasKey pattern behave the same way.
            if (!ObscuredPrefs.HasKey("interstitialInterval"))
                ObscuredPrefs.SetInt("interstitialInterval", _playerSettings.InterstitialInterval);
            return ObscuredPrefs.GetInt("interstitialInterval");
        }
    }
    public int InterstitialStartStage
    {
        set
        {
            ObscuredPrefs.SetInt("interstitialStartStage", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("interstitialStartStage"))
                ObscuredPrefs.SetInt("interstitialStartStage", _playerSettings.InterstitialStartStage);
            return ObscuredPrefs.GetInt("interstitialStartStage");
        }
    }
    public int BossPerStage
    {
        set
        {
            ObscuredPrefs.SetInt("bossPerStage", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("bossPerStage"))
                ObscuredPrefs.SetInt("bossPerStage", _playerSettings.BossPerStage);
            return ObscuredPrefs.GetInt("bossPerStage");
        }
    }
    public float DestroyInterval
    {
        set
        {
            ObscuredPrefs.SetFloat("destroyInterval", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("destroyInterval"))
                ObscuredPrefs.SetFloat("destroyInterval", _playerSettings.DestroyInterval);
            return ObscuredPrefs.GetFloat("destroyInterval");
        }
    }
    public float ChallengeCountDown
    {
        set
        {
            ObscuredPrefs.SetFloat("CCD", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("CCD"))
                ObscuredPrefs.SetFloat("CCD", _playerSettings.ChallengeCountDown);
            return ObscuredPrefs.GetFloat("CCD");
        }
    }
    public int NormalMapCount
    {
        set
        {
            ObscuredPrefs.SetInt("normalMapCount", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("normalMapCount"))
                ObscuredPrefs.SetInt("normalMapCount", _playerSettings.NormalMapCount);
            return ObscuredPrefs.GetInt("normalMapCount");
        }
    }
    public int MaxMazeSize
    {
        set
        {
            ObscuredPrefs.SetInt("maxMazeSize", value);
        }
        get
        {
            if (!ObscuredPrefs.HasKey("maxMazeSize"))
                ObscuredPrefs.SetInt("maxMazeSize", _playerSettings.MaxMazeSize);
            return ObscuredPrefs.GetInt("maxMazeSize");
        }
    }
    public int CurrentStage
    {
        set
        {
            ObscuredPrefs.SetInt("currentStage", value);
        }
        // No default is seeded, so an unset key reads as the ObscuredPrefs default of 0 and the
        // first stage index is 0. The other properties without a HasKey check likewise read 0 or
        // false until set.
        get
        {
            return ObscuredPrefs.GetInt("currentStage");
        }
    }
    public bool IsNoAds
    {
        set
        {
            ObscuredPrefs.SetBool("isNoAds", value);
        }
        get
        {
            return ObscuredPrefs.GetBool("isNoAds");
        }
    }
    public int ChallengeCount
    {
        set
        {
            ObscuredPrefs.SetInt("chellengeCount", value);
        }
        get
        {
            return ObscuredPrefs.GetInt("chellengeCount");
        }
    }
    public bool IsChallenging
    {
        set
        {
            ObscuredPrefs.SetBool("isChallenging", value);
        }
        get
        {
            return ObscuredPrefs.GetBool("isChallenging");
        }
    }
    public bool DisabledSound
    {
        set
        {
            ObscuredPrefs.SetBool("disabledSound", value);
        }
        get
        {
            return ObscuredPrefs.GetBool("disabledSound");
        }
    }
    public bool DisabledHaptic
    {
        set
        {
            ObscuredPrefs.SetBool("disabledHaptic", value);
        }
        get
        {
            return ObscuredPrefs.GetBool("disabledHaptic");
        }
    }
    public float MoveSensitivity
    {
        set
        {
            ObscuredPrefs.SetFloat("moveSensitivity", value);
        }
        get
        {
            return ObscuredPrefs.GetFloat("moveSensitivity");
        }
    }
    public float RewindSensitivity
    {
        set
        {
            ObscuredPrefs.SetFloat("rewindSensitivity", value);
        }
        get
        {
            return ObscuredPrefs.GetFloat("rewindSensitivity");
        }
    }

    /// <summary>
    /// Counts the parsed in-memory list, not the stored string, so it changes after Initialize or
    /// after a remote stage-list update.
    /// </summary>
    public int StageCount
    {
        get => _stageList.Count;
    }
    #endregion Public
    #endregion Properties

    #region Variables
    #region Private
    // Const
    private string _pathRoot = Application.dataPath + "/MazeData";
    
    // Variable
    private List<int> _stageList = new List<int>();
    /// <summary>
    /// Runs parallel to _stageList: for each stage, it holds how many earlier stages share that
    /// stage's maze size, which selects the file index for that size.
    /// </summary>
    private List<int> _stageIdxList = new List<int>();
    /// <summary>
    /// Maps each maze size to the highest occurrence index given to it, that is, the number of
    /// stages with that size minus one.
    /// </summary>
    private Dictionary<int, int> _mazeSizeMap = new Dictionary<int, int>();
    #endregion
    #endregion

    #region Zenject
    public void Initialize()
    {
        // Every comma-separated entry must parse as an int. A non-numeric or empty entry makes
        // int.Parse throw, and initialization stops before the index lists are built.
        new List<string>(StageList.Split(','))
            .ForEach(value => { _stageList.Add(int.Parse(value)); });

        // Must run after _stageList is filled, because GetMazeDataFromFile indexes _stageIdxList
        // with the same stage number.
        _SetStageIdx();
        // Later remote updates reach the stored settings and the stage lists only through this
        // handler.
        RemoteSettings.Completed += _OnRemoteSettingsCompleted;
    }
    #endregion Zenject

    #region Methods
    #region Public
    // Save/Load
    public bool HasKey(string key) => ObscuredPrefs.HasKey(key);

    /// <summary>
    /// Returns null only when the stage list is empty. Otherwise, stage is an index into _stageList
    /// and selects both the maze size and the per-size file index.
    /// </summary>
    public MazeSerialize GetMazeDataFromFile(int stage)
    {
        if (_stageList.Count == 0)
            return null;
        var result = new MazeSerialize();

        int size = _stageList[stage];
        int i = _stageIdxList[stage];
        // Example: stage list 3,3,4,3 gives indices 0,1,0,2 and a map entry of 2 for size 3. Stage
        // 3 then gets i = 2 % (2 + 1) = 2 and loads file 2 of size 3. Every index is at most its
        // map entry, so the modulo leaves it unchanged.
        i %= _mazeSizeMap[size] + 1;
        // FromJsonOverwrite fills the fields of the fresh object, so any field missing from the
        // JSON keeps its default value.
        JsonUtility.FromJsonOverwrite(_fileDataHandler.GetMapFile(size, i),result);

        return result;
    }

    public MazeSerialize GetChallengeMazeDataFromFile()
    {	
        var result = new MazeSerialize();
        // Always reads the challenge map at index Const.challengeMapCount - 1; ChallengeCount
        // plays no part in which data is loaded.
        JsonUtility.FromJsonOverwrite(_fileDataHandler.GetChellengeData(Const.challengeMapCount - 1), result);
        return result;
    }

    public void SaveMazeDataToFile(Maze maze, int idx, bool isChallenge)
    {
        // Normal mazes are written as <size>_<idx>.json in a MazeData folder under the application
        // data path; challenge mazes go to a Challenge subfolder named by index only.
        string dataPath = $"{_pathRoot}/{maze.size}_{idx}.json";
        if (isChallenge)
            dataPath = $"{_pathRoot}/Challenge/{idx}.json";
        // Any serialization or IO error, such as a missing directory, is logged and swallowed, so
        // the caller gets no signal of failure.
        try
        {
            var mazeData = new MazeSerialize();
            mazeData.Serialize(ref maze);
            File.WriteAllText(dataPath, JsonUtility.ToJson(mazeData), Encoding.UTF8);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }
    #endregion Public

    #region Private
    /// <summary>
    /// Joins PlayerSettings.StageList with commas, the same format Initialize splits. For example,
    /// 5, 5, 6 becomes "5,5,6", with the last element appended without a trailing comma.
    /// </summary>
    private string _GetDefaultStageString()
    {
        List<int> list = _playerSettings.StageList;
        string result = "";
        for (int i = 0; i < list.Count -1; i++)
        {
            result += list[i].ToString() + ",";
        }

        result += list[list.Count - 1].ToString();
        return result;
    }

    private void _OnRemoteSettingsCompleted(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        // Only a 200 response applies values; any other response leaves every stored setting
        // untouched.
        if (serverResponse != 200)
            return;
        // Each key is applied on its own, so a response carrying only some keys changes only those
        // settings and keeps the rest.
        if (RemoteSettings.HasKey("UserKey"))
            UserKey = RemoteSettings.GetString("UserKey");
        if (RemoteSettings.HasKey("InterstitialInterval"))
            InterstitialInterval = RemoteSettings.GetInt("InterstitialInterval");
        if (RemoteSettings.HasKey("InterstitialStartStage"))
            InterstitialStartStage = RemoteSettings.GetInt("InterstitialStartStage");
        if (RemoteSettings.HasKey("BossPerStage"))
            BossPerStage = RemoteSettings.GetInt("BossPerStage");
        if (RemoteSettings.HasKey("DestroyInterval"))
            DestroyInterval = RemoteSettings.GetFloat("DestroyInterval");
        if (RemoteSettings.HasKey("ChallengeCountDown"))
            ChallengeCountDown = RemoteSettings.GetFloat("ChallengeCountDown");
        if (RemoteSettings.HasKey("NormalMapCount"))
            NormalMapCount = RemoteSettings.GetInt("NormalMapCount");
        if (RemoteSettings.HasKey("MaxMazeSize"))
            MaxMazeSize = RemoteSettings.GetInt("MaxMazeSize");
        if (RemoteSettings.HasKey("StageList"))
        {
            try
            {
                // The string is persisted only after every entry parsed. If parsing throws, both the
                // stored string and the in-memory list stay as they were.
                string stageList = RemoteSettings.GetString("StageList");
                string[] str = stageList.Split(',');
                List<int> list = new List<int>();
                foreach (var s in str)
                {
                    list.Add(int.Parse(s));
                }

                StageList = stageList;
                // Swapping in the new list and rebuilding the index lists right after keeps the
                // two in step. StageCount and later maze loads use the new list from here on.
                _stageList = list;
                _SetStageIdx();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    /// <summary>
    /// Rebuilds both derived structures from scratch, so it can be called again after _stageList is
    /// replaced.
    /// </summary>
    private void _SetStageIdx()
    {
        _mazeSizeMap.Clear();
        _stageIdxList.Clear();
        _stageList.ForEach(size => {
            int cur;
            // TryGetValue leaves cur at 0 for a size not seen yet. The first stage of each size
            // therefore gets 0, and each later stage of that size gets the previous value plus
            // one.
            if (_mazeSizeMap.TryGetValue(size, out cur))
                cur++;
            _mazeSizeMap[size] = cur;
            _stageIdxList.Add(cur);
        });
    }
    #endregion
    #endregion Methods
}
