// Unity's part: builds the scene as the scene file holds it, installs and injects it, runs frames
// and turns typed commands into touches and inspector edits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Builds the scene in code and then lets a caller drive it: Frame and Run advance fixed steps,
/// Pointer and Execute feed input frame by frame, and Describe reads the maze and UI back as text.
/// The constructor must finish before any of these are called.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Every frame advances by this fixed step, and seconds become frame counts by dividing by it
    /// and rounding, so 0.5 s is 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 60f;

    public readonly DiContainer Container = new DiContainer();
    /// <summary>
    /// The same object is given to the Path prefab as its active mesh, so Describe can spot trail
    /// cells by comparing each cell's mesh with it by reference.
    /// </summary>
    public readonly Mesh ActiveMesh = new Mesh { name = "Active" };
    /// <summary>
    /// Called after every Frame; Program sets it to sleep until real time catches up.
    /// </summary>
    public Action AfterFrame;

    /// <summary>
    /// Maps a panel name to its object. The Panel helper fills it, plus the Settings panel, and
    /// Describe lists the entries that are active in the hierarchy.
    /// </summary>
    public readonly Dictionary<string, GameObject> Panels = new Dictionary<string, GameObject>();
    private readonly Text _progressText, _countDownText;
    private readonly RectTransform _tooltipBox;
    private readonly Button _noAdsButton, _settingsButton, _tooltipButton;
    private readonly LobbyUI _lobbyUI;
    private readonly Vector3 _screenCentre = new Vector3(540f, 960f);

    /// <summary>
    /// A null persistentDataPath keeps the one Application already has, while remoteSettings goes
    /// to RemoteSettings.file unchanged, null included.
    /// </summary>
    public GameHost(string dataPath, string persistentDataPath = null, string remoteSettings = null)
    {
        Engine.Reset();
        // This is resolved against the current directory now, so FileDataHandler's paths built on
        // Application.dataPath keep pointing to the same place later.
        Application.dataPath = Path.GetFullPath(dataPath);
        if (persistentDataPath != null)
            Application.persistentDataPath = persistentDataPath;
        RemoteSettings.file = remoteSettings;
        Engine.loading = true;

        var roots = new List<GameObject>();
        // Only objects made here are gathered for binding, injection and awakening below, so the
        // Prefabs holder and its children are left out of all three.
        GameObject Root(string name, params Type[] components)
        {
            var obj = new GameObject(name, components);
            roots.Add(obj);
            return obj;
        }
        GameObject Child(GameObject parent, string name, params Type[] components)
        {
            // Each child gets a RectTransform, which the later cast of the tooltip's transform to
            // RectTransform relies on.
            var obj = new GameObject(name, components.Append(typeof(RectTransform)).ToArray());
            obj.transform.SetParent(parent.transform);
            return obj;
        }
        GameObject Panel(GameObject canvas, string name, Type type)
        {
            return Panels[name] = Child(canvas, name, type);
        }
        Text Label(GameObject parent, string name, string text, params Type[] effects)
        {
            var label = Child(parent, name, typeof(Text)).GetComponent<Text>();
            label.text = text;
            foreach (var effect in effects)
                _Set(label.gameObject.AddComponent(effect), "_target", effect == typeof(DropDownTextUI) ? label.transform : label);
            return label;
        }

        var camera = Root("Main Camera", typeof(FixedCam));
        var managers = Root("Managers", typeof(ThirdPartyManager), typeof(AudioHandler), typeof(AudioSource), typeof(VibrationsHandler), typeof(MaxMediation));
        _Set(managers.GetComponent<AudioHandler>(), "_audioSource", managers.GetComponent<AudioSource>());
        Root("Input", typeof(InputHandler));
        var sceneContext = Root("SceneContext", typeof(GameInstaller));

        var canvas = Root("Canvas", typeof(RectTransform));
        Label(Panel(canvas, "Loading", typeof(GameLoadingUI)), "LoadingText", "LOADING", typeof(BlinkTextUI));

        var lobby = Panel(canvas, "Lobby", typeof(LobbyUI));
        _lobbyUI = lobby.GetComponent<LobbyUI>();
        _noAdsButton = Child(lobby, "NoAdsButton", typeof(Button)).GetComponent<Button>();
        _settingsButton = Child(lobby, "SettingsButton", typeof(Button)).GetComponent<Button>();
        // It is stored under Settings even though it hangs under the lobby. It starts hidden, so
        // it is listed only once opened and while the lobby panel is active too.
        var settingsPanel = Panels["Settings"] = Child(lobby, "SettingsPanel");
        settingsPanel.SetActive(false);
        Label(lobby, "TapText", "TAP TO START", typeof(BlinkTextUI));
        _Set(_lobbyUI, "_noadsBtn", _noAdsButton);
        _Set(_lobbyUI, "_settingsBtn", _settingsButton);
        _Set(_lobbyUI, "_settingsPanel", settingsPanel.transform);
        _noAdsButton.onClick += _lobbyUI.OnClickNoAds;
        _settingsButton.onClick += _lobbyUI.OnClickSettings;

        var common = Panel(canvas, "Common", typeof(CommonUI));
        _progressText = Label(common, "ProgressText", "");
        var tooltip = Child(common, "TooltipBox", typeof(Button));
        _tooltipBox = (RectTransform)tooltip.transform;
        // Describe treats zero width as hidden, so the tooltip is reported only after its width
        // grows.
        _tooltipBox.sizeDelta = new Vector2(0f, 150f);
        _tooltipButton = tooltip.GetComponent<Button>();
        _tooltipButton.onClick += common.GetComponent<CommonUI>().OnClickToolTip;
        Label(tooltip, "TooltipText", "");
        _Set(common.GetComponent<CommonUI>(), "_progressText", _progressText);
        _Set(common.GetComponent<CommonUI>(), "_tooltipBox", _tooltipBox);

        var inGame = Panel(canvas, "InGame", typeof(InGameUI));
        _countDownText = Label(inGame, "CountDownText", "");
        _Set(inGame.GetComponent<InGameUI>(), "_countDownText", _countDownText);
        _Set(inGame.GetComponent<InGameUI>(), "_toolTipText", Label(inGame, "ToolTipText", "SWIPE TO MOVE"));

        Label(Panel(canvas, "Result", typeof(ResultUI)), "ClearText", "CLEAR!", typeof(DropDownTextUI), typeof(ScaleUpTextUI));
        Label(Panel(canvas, "GameOver", typeof(GameOverUI)), "FailText", "FAILED", typeof(ScaleUpTextUI));

        // Prefabs are assets, kept out of play under an inactive holder.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject Prefab(string name, params Type[] components)
        {
            var obj = new GameObject(name, components);
            obj.transform.SetParent(prefabs.transform);
            return obj;
        }
        var maze = Prefab("Maze", typeof(Maze), typeof(MeshFilter), typeof(MeshRenderer));
        var path = Prefab("Path", typeof(PathSelectable), typeof(MeshFilter), typeof(MeshRenderer));
        _Set(path.GetComponent<PathSelectable>(), "_meshRenderer", path.GetComponent<MeshRenderer>());
        _Set(path.GetComponent<PathSelectable>(), "_meshFilter", path.GetComponent<MeshFilter>());
        _Set(path.GetComponent<PathSelectable>(), "_activeMesh", ActiveMesh);
        _Set(path.GetComponent<PathSelectable>(), "_inActiveMesh", new Mesh { name = "InActive" });
        var wall = Prefab("Wall", typeof(Wall), typeof(MeshFilter), typeof(MeshRenderer));
        wall.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "Wall" };

        var settings = ScriptableObject.CreateInstance<GameSettingInstaller>();
        // JSON fills the plain fields first. The object references are assigned afterwards, so any
        // values for those fields in the file do not survive.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(dataPath, "GameSettingInstaller.json")), settings);
        settings.GameInstaller = new GameInstaller.Settings { wallPrefab = wall, pathPrefab = path };
        settings.ResourceInstaller = new ResourceManager.Settings { mazePrefab = maze, dustPrefab = Prefab("Dust"), successPrefab = Prefab("SuccessParticle") };
        settings.AudioHandler = new AudioHandler.Settings
        {
            moveClip = new AudioClip { name = "Move" },
            successClip = new AudioClip { name = "Success" },
            failClip = new AudioClip { name = "Fail" }
        };

        // The settings' bindings are installed before the scene installer is injected, since
        // injection can only resolve bindings that already exist.
        Container.Inject(settings);
        settings.InstallBindings();
        var installer = sceneContext.GetComponent<GameInstaller>();
        Container.Inject(installer);
        installer.InstallBindings();

        // The scene's ZenjectBinding components.
        var sceneBehaviours = roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToList();
        // Only injections that ask for the id Main receive the camera.
        Container.BindInstance(camera.GetComponent<FixedCam>()).WithId("Main");
        // First takes the first behaviour of each type and throws if there is none. Binding the
        // interfaces as well is what lets ResolveAll find the IInitializable ones later.
        foreach (var type in new[] { typeof(ThirdPartyManager), typeof(AudioHandler), typeof(VibrationsHandler), typeof(MaxMediation),
            typeof(LobbyUI), typeof(CommonUI), typeof(InGameUI), typeof(ResultUI), typeof(GameOverUI) })
            Container.BindInterfacesAndSelfTo(type).FromInstance(sceneBehaviours.First(type.IsInstanceOfType));

        // Injection runs only once every binding is made, because the behaviours need each other;
        // InputHandler, for example, takes ThirdPartyManager.
        sceneBehaviours.ForEach(Container.Inject);
        Engine.loading = false;
        // Awakening follows injection, so code run on awakening finds its injected fields set, and
        // Initialize runs after everything is awake.
        roots.ForEach(Engine.Awaken);
        Container.ResolveAll<IInitializable>().ForEach(i => i.Initialize());
        RemoteSettings.ForceUpdate();
    }

    public GameManager GameManager => Container.Resolve<GameManager>();
    public ThirdPartyManager ThirdParty => Container.Resolve<ThirdPartyManager>();

    public void Frame()
    {
        Engine.Frame(FrameTime);
        AfterFrame?.Invoke();
    }

    public void Run(float seconds)
    {
        // The count is seconds over FrameTime, rounded: Run(1) gives 60 frames, Run(0.01) rounds
        // 0.6 up to 1, and anything under half a frame gives none.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            Frame();
    }

    public void Pointer(bool down, Vector3 position, int frames = 1)
    {
        Input.SetPointer(down, position);
        for (int i = 0; i < frames; i++)
            Frame();
    }

    /// <summary>Runs one typed command over the frames it takes; false once it is quit.</summary>
    public bool Execute(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        // The argument is parsed with the invariant culture so 0.5 reads the same anywhere; a
        // missing or unparsable argument gives 0.
        float number = float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0f;
        switch (words.FirstOrDefault())
        {
            // A blank line has no words, so no command runs, but Program still prints the status.
            case null:
                break;
            // Presses on one frame and releases on the next; InputHandler acts on the press
            // according to the game state.
            case "tap":
                Pointer(true, _screenCentre);
                Pointer(false, _screenCentre);
                break;
            case "swipe":
                // Any argument other than up, down or left swipes right. The drag moves 40 px a
                // frame over six held frames. At move sensitivity 1 the limit is 100 px, which is
                // passed at 120 px for one move. At sensitivity 2 the limit is 50 px, and moves
                // fire at 80 px and again 80 px past the new origin, two in all.
                var step = arg == "up" ? new Vector3(0f, 40f) : arg == "down" ? new Vector3(0f, -40f)
                    : arg == "left" ? new Vector3(-40f, 0f) : new Vector3(40f, 0f);
                for (int i = 0; i <= 5; i++)
                    Pointer(true, _screenCentre + step * i);
                Pointer(false, _screenCentre + step * 5);
                break;
            case "hold":
                // The press lasts the argument's seconds converted to frames, and InputHandler
                // rewinds once the hold passes RewindTime. With 0 or no number, no frame runs
                // while the pointer is held.
                Pointer(true, _screenCentre, (int)Math.Round(number / FrameTime));
                Pointer(false, _screenCentre);
                break;
            case "wait":
                Run(number);
                break;
            case "settings":
                _settingsButton.Click();
                break;
            case "noads":
                _noAdsButton.Click();
                break;
            case "tooltip":
                _tooltipButton.Click();
                break;
            case "sound":
                // Only off disables; on, any other word, or no word enables.
                ThirdParty.soundDisabled.Value = arg == "off";
                break;
            case "haptic":
                ThirdParty.hapticDisabled.Value = arg == "off";
                break;
            case "move-sensitivity":
                // A missing number sets 0, which makes InputHandler's limit of 100 over 0
                // infinite, so no drag moves.
                ThirdParty.moveSensitivity.Value = number;
                break;
            case "rewind-sensitivity":
                ThirdParty.rewindSensitivity.Value = number;
                break;
            case "reset-settings":
                ThirdParty.ResetSettings();
                break;
            case "generate":
                // Sets the size, truncating 5.7 to 5, and then flips temp_isEditMode. Each flip
                // changes the reactive value, so a second generate turns it back off.
                _Set(_lobbyUI, "temp_size", (int)number);
                _Toggle("temp_isEditMode");
                break;
            case "save":
                // Challenge is set only when the argument is challenge; temp_Save is flipped, not
                // set.
                _Set(_lobbyUI, "temp_isChallenge", arg == "challenge");
                _Toggle("temp_Save");
                break;
            case "pause":
            case "resume":
                Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                break;
            case "quit":
                return false;
            default:
                // Unknown commands are reported but still return true, so Program keeps reading.
                Console.WriteLine($"Unknown command: {line}");
                break;
        }
        return true;
    }

    /// <summary>The maze from the top row down: # wall, . open, o trail, @ head; then the status line.</summary>
    public string Describe()
    {
        var text = new StringBuilder();
        var maze = GameManager.ActiveMaze;
        var head = GameManager.LastSelectedPath;
        if (maze != null)
        {
            // Every open map cell must have a PathSelectable in maze.path with its coordinates, or
            // the lookup below throws; duplicate coordinates throw here.
            var cells = maze.path.ToDictionary(p => (p.x, p.y));
            // Rows run from y = size*2-1 down to -1 and columns from -1, adding a wall border
            // around the map, so size 2 prints 5 by 5 with y growing upward.
            for (int y = maze.size * 2 - 1; y >= -1; y--)
            {
                for (int x = -1; x < maze.size * 2; x++)
                    text.Append(x < 0 || y < 0 || maze.map[y, x] == 0 ? '#'
                        : cells[(x, y)] == head ? '@'
                        : cells[(x, y)].GetComponent<MeshFilter>().mesh == ActiveMesh ? 'o' : '.');
                text.AppendLine();
            }
        }
        text.Append($"[{GameManager.GameState}] {_progressText.text}");
        if (_countDownText.gameObject.activeInHierarchy)
            text.Append($" | time {_countDownText.text}");
        if (head != null)
            text.Append($" | head ({head.x},{head.y})");
        var shown = Panels.Where(p => p.Value.activeInHierarchy).Select(p => p.Key).ToList();
        if (_tooltipBox.gameObject.activeInHierarchy && _tooltipBox.sizeDelta.x > 0f)
            shown.Add("Tooltip");
        if (_noAdsButton.gameObject.activeInHierarchy)
            shown.Add("NoAdsButton");
        text.Append($" | shown: {string.Join(" ", shown)}");
        return text.ToString();
    }

    private void _Toggle(string field)
    {
        // The field must exist as a non-public instance field holding a BoolReactiveProperty, or
        // this throws.
        var property = (BoolReactiveProperty)_lobbyUI.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_lobbyUI);
        property.Value = !property.Value;
    }

    /// <summary>Sets a serialized field as the scene file does.</summary>
    private static void _Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
