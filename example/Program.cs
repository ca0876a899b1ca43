// The start: does the Unity host's part and no more. It builds scenes Menu and Game in code, as the
// engine loads a scene file (inspector fields set before anything is called), makes placeholder
// assets (silent clips and the EMajorNotes cue), and runs a loop of typed commands on the engine
// stand-in in stubs/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public static AudioMixer mixer;
    public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
    static readonly Dictionary<string, (GameObject go, Action click)> buttons = new Dictionary<string, (GameObject, Action)>();

    /// <summary>
    /// With no arguments only Menu is opened. Otherwise the first argument is loaded alone and each
    /// further one is added, so "Game Menu" runs both scenes, with Game loaded first.
    /// </summary>
    static void Main(string[] args)
    {
        Open(args.Length > 0 ? args : new[] { "Menu" });
        // Commands are read one line at a time until input ends or Engine.quit is set, which
        // Application.Quit does.
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Execute(line);
    }

    /// <summary>Starts a run with the named scenes open, the first one loaded alone.</summary>
    public static void Open(params string[] scenes)
    {
        // Reset comes first so that objects, coroutines, invokes, queued loads, input and time
        // left by an earlier run are gone before anything is built.
        Engine.Reset();
        // The builders read the mixer and the asset table while they build, so these must exist
        // before any scene loads.
        MakeAssets();
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.RegisterScene("Game", BuildGame);
        // Index 0 loads Single, which unloads whatever is there, and later names load Additive.
        // Load looks builders up by name, so a name other than Menu or Game throws
        // KeyNotFoundException.
        for (int i = 0; i < scenes.Length; i++) Engine.Load(scenes[i], i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
    }

    static void MakeAssets()
    {
        // Emptied so that a second Open starts from a fresh table rather than mixing old and new
        // assets.
        assets.Clear();
        mixer = new AudioMixer("Mixer", "Master", "Music", "SFX", "Voice");
        // Each clip gets seconds times 44100 samples at 44100 Hz, so its length comes back as the
        // seconds given: pickup is 13230 samples and 0.3 s, music is 2646000 samples and 60 s.
        foreach (var (name, seconds) in new[] { ("pickup", 0.3f), ("die", 1f), ("alert", 0.5f), ("music", 60f), ("E", 0.4f), ("G#", 0.4f), ("B", 0.4f) })
            assets[name] = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        var cue = ScriptableObject.CreateInstance<AudioCue>();
        cue.name = "EMajorNotes";
        // Set looks the field up by its exact name on the cue's own type. An unknown name makes
        // GetField return null and SetValue throw NullReferenceException, and the value must be
        // assignable to the field's type.
        Set(cue, "_mixerGroup", "SFX");
        Set(cue, "_volume", new RangedFloat(0.8f, 1f));
        Set(cue, "_pitch", new RangedFloat(0.95f, 1.05f));
        Set(cue, "_spatialBlend", 1f);
        Set(cue, "_priority", 128);
        // The notes are the clips made by the loop above, so this line has to follow it.
        Set(cue, "_audioClips", new List<AudioClip> { Clip("E"), Clip("G#"), Clip("B") });
        // Stored under the cue's name, which BuildGame and the show, call and drag commands use to
        // reach it.
        assets[cue.name] = cue;
    }

    public static AudioClip Clip(string name) => (AudioClip)assets[name];

    /// <summary>
    /// Runs inside Engine.Load before any Awake or OnEnable, so every field set here is in place
    /// when these scripts first run.
    /// </summary>
    static void BuildMenu()
    {
        // Cleared so that reloading Menu drops entries that point at objects from the earlier
        // load.
        buttons.Clear();
        Make("Main Camera", null, new Vector3(0, 1, -10)).AddComponent<AudioListener>();
        var managers = Make("01 Managers");
        var audio = Make("AudioManager", managers).AddComponent<AudioManager>();
        Set(audio, "_mixer", mixer);
        Set(audio, "_maxSounds", 32);
        audio.MenuAudioPool = Make("MenuAudioPool", audio.gameObject).transform;
        var game = Make("GameManager", managers).AddComponent<GameManager>();

        game.menuRootBase = Make("Canvas");
        game.menuRootMain = Make("MainMenu", game.menuRootBase);
        // The Play action calls ChangeScene with "Game" and then DisableMenus, in that order.
        game.button_Play = Button("Play", game.menuRootMain, () => { game.ChangeScene("Game"); game.DisableMenus(); });
        game.button_Resume = Button("Resume", game.menuRootMain, game.UnPauseGame);
        // Resume starts inactive, so "click Resume" reports that it is not on screen until it is
        // activated.
        game.button_Resume.SetActive(false);
        Button("Options", game.menuRootMain, game.GotoOptionsMenu);
        Button("Quit", game.menuRootMain, game.QuitGame);
        Make("Logo", game.menuRootMain).AddComponent<ObjectRotaterUnscaled>();

        game.menuRootOptions = Make("OptionsMenu", game.menuRootBase);
        // The options menu starts inactive, so the click and slider commands can't reach its four
        // sliders or its Back button while it stays that way.
        game.menuRootOptions.SetActive(false);
        // Each slider object is named after its mixer group, so "slider Master 0.5" finds it. The
        // names must match the groups created in MakeAssets.
        game.sliderVolMaster = VolumeSlider("Master", game.menuRootOptions);
        game.sliderVolMusic = VolumeSlider("Music", game.menuRootOptions);
        game.sliderVolSFX = VolumeSlider("SFX", game.menuRootOptions);
        game.sliderVolVoice = VolumeSlider("Voice", game.menuRootOptions);
        Button("Back", game.menuRootOptions, game.GotoMainMenu);
    }

    /// <summary>
    /// Unlike BuildMenu it leaves the button table alone, so a Game scene loaded beside Menu keeps
    /// the menu clickable.
    /// </summary>
    static void BuildGame()
    {
        var root = Make("GameSceneRoot");
        Make("InGameAudioPool", root, new Vector3(0, 0.5f, 0));
        // The box is 1 high and centred at y -0.5, so its top is at y 0 and it spans -20 to 20 in
        // x and z.
        Make("Floor", root, new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        // The wall spans x 4.5 to 5.0 and z 7.5 to 8.5, which lies on the straight line between
        // Gem3 at (3, 8) and the guard at (6, 8).
        Make("Wall", root, new Vector3(4.75f, 0.5f, 8)).AddComponent<BoxCollider>().size = new Vector3(0.5f, 2, 1);

        var player = Make("Player", root, new Vector3(0, 0.5f, 0));
        player.tag = "Player";
        player.AddComponent<CharacterController>().radius = 0.5f;
        player.AddComponent<AudioSource>();
        var controller = player.AddComponent<PlayerController>();
        controller.audio_Pickup = Clip("pickup");
        controller.audio_Die = Clip("die");

        // The gems sit at x, z of (0, 4), (0, 8) and (3, 8), at height 0.5, and keep this order in
        // the level's array.
        var gems = new[] { Gem("Gem1", root, 0, 4), Gem("Gem2", root, 0, 8), Gem("Gem3", root, 3, 8) };
        controller.level = Make("LevelManager", root, new Vector3(0, 0.5f, 0)).AddComponent<LevelManager>();
        controller.level.gems = gems;

        var guard = Make("Guard", root, new Vector3(6, 0.5f, 8));
        guard.AddComponent<NavMeshAgent>();
        guard.AddComponent<AudioSource>();
        var enemy = guard.AddComponent<EnemyController>();
        enemy.audio_Alert = Clip("alert");
        enemy.lightColorIdle = new Color32(0, 255, 0, 255);
        enemy.lightColorChase = new Color32(255, 0, 0, 255);
        // The light is a child placed at the guard's own position and starts with the idle colour,
        // green. The chase colour is red.
        enemy.myStatusLight = Make("StatusLight", guard, guard.transform.position).AddComponent<Light>();
        enemy.myStatusLight.color = enemy.lightColorIdle;

        var music = Make("Music", root, new Vector3(0, 0.5f, 0));
        var source = music.AddComponent<AudioSource>();
        source.clip = Clip("music");
        source.volume = 0.8f;
        // FindMatchingGroups matches part of a group's name, and only the Music group contains
        // "Music". An empty result would make [0] throw.
        source.outputAudioMixerGroup = mixer.FindMatchingGroups("Music")[0];
        music.AddComponent<SimpleMusicPlayer>();
        music.AddComponent<SetMixerGroupFader>();

        Make("Chimes", root, new Vector3(-3, 0.5f, 4)).AddComponent<AudioClipRepeater>().EMajorNotes = (AudioCue)assets["EMajorNotes"];
    }

    /// <summary>
    /// The parent is set before the position, so the position given is a world position. By default
    /// it is the origin.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The object has no button component. The click command runs the stored action directly, but
    /// only while the object is active in the hierarchy.
    /// </summary>
    static GameObject Button(string name, GameObject parent, Action click)
    {
        var go = Make(name, parent);
        buttons[name] = (go, click);
        return go;
    }

    // A slider whose onValueChanged calls its VolumeSlider.SetLevel.
    static Slider VolumeSlider(string group, GameObject parent)
    {
        var go = Make(group, parent);
        var slider = go.AddComponent<Slider>();
        var volume = go.AddComponent<VolumeSlider>();
        volume.mixer = mixer;
        volume.mixerGroupName = group;
        volume.playerPrefName = "audioVol" + group;
        // The slider's new value is discarded, and SetLevel is called with no argument.
        slider.onValueChanged += _ => volume.SetLevel();
        return slider;
    }

    static Gem Gem(string name, GameObject parent, float x, float z)
    {
        var go = Make(name, parent, new Vector3(x, 0.5f, z));
        var trigger = go.AddComponent<SphereCollider>();
        trigger.radius = 0.5f;
        trigger.isTrigger = true;
        go.AddComponent<ObjectRotater>();
        return go.AddComponent<Gem>();
    }

    // Sets an inspector field, private [SerializeField] ones included.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Prefers an active object with the name and falls back to an inactive one, so a slider under
    /// the inactive options menu is found and then refused as not on screen. Gives null when
    /// nothing has the name.
    /// </summary>
    static GameObject Find(string name) =>
        Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(g => g.name == name);

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed command.</summary>
    public static void Execute(string line)
    {
        // Words are split on spaces with empty entries dropped, then the rest are rejoined with
        // single spaces, so "show  Main   Camera" finds "Main Camera".
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string name = string.Join(" ", w.Skip(1));
        switch (w[0])
        {
            case "wait":
                // Seconds become whole frames of Engine.Step. "wait 1" runs 50 frames, while "wait
                // 0.01" is 0.5 frames, which rounds to even, that is 0, so no frame runs.
                for (int i = (int)Math.Round(Number(w[1]) / Engine.Step); i > 0 && !Engine.quit; i--) Engine.Frame();
                break;
            case "click":
                if (buttons.TryGetValue(name, out var button) && button.go.activeInHierarchy) button.click();
                else Console.WriteLine($"{name} is not on screen");
                break;
            case "slider":
                // Only the second word is the object name and the third is the value, so a
                // slider's name must be one word.
                var slider = Find(w[1])?.GetComponent<Slider>();
                if (slider != null && slider.gameObject.activeInHierarchy) slider.value = Number(w[2]);
                else Console.WriteLine($"slider {w[1]} is not on screen");
                break;
            case "key":
                // The key must name a KeyCode member or Enum.Parse throws. A press reads as down
                // only during the next frame, so a wait has to follow it.
                Input.Press(Enum.Parse<KeyCode>(w[1]));
                break;
            case "axis":
                Input.SetAxis(w[1], Number(w[2]));
                break;
            case "call":
                Call(w[1], w[2], w.Skip(3).ToArray());
                break;
            case "show":
                Console.WriteLine($"Time.time {Time.time:F2}, Time.timeScale {Time.timeScale}");
                Object shown = assets.TryGetValue(name, out var asset) ? asset : Find(name);
                if (shown != null) Inspector.Draw(shown);
                else Console.WriteLine($"nothing named {name}");
                break;
            case "drag":
                Inspector.Draw(assets[w[1]], w[2], Number(w[3]), Number(w[4]));
                break;
            default:
                Console.WriteLine($"unknown command {w[0]}");
                break;
        }
    }

    // Calls a public method of a script on the named object, or of the named asset.
    static void Call(string targetName, string method, string[] args)
    {
        // An asset is used as it is. Otherwise the first script on the object that has a public
        // method of that name is chosen, so when two scripts share a method name the earlier
        // component wins.
        object target = assets.TryGetValue(targetName, out var asset) ? asset
            : Find(targetName)?.GetComponents<MonoBehaviour>().FirstOrDefault(s => s.GetType().GetMethods().Any(m => m.Name == method));
        // Overloads are told apart only by argument count: the first method whose required
        // parameters are no more, and whose total parameters no fewer, than the words given.
        var info = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == method
            && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional));
        if (info == null)
        {
            Console.WriteLine($"no method {method} on {targetName}");
            return;
        }
        // Missing trailing arguments take their defaults. A method (string a, int b = 3) given the
        // one word x receives "x" and 3.
        var values = info.GetParameters().Select((p, i) => i < args.Length ? Argument(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result;
        try { result = info.Invoke(target, values); }
        catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return; }
        // A returned IEnumerator is started as a coroutine on the target instead of being printed.
        // Any other non-void result is printed, with null shown as "nothing found".
        if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
        else if (info.ReturnType != typeof(void)) Console.WriteLine(result == null ? "nothing found" : Inspector.Format(result));
    }

    static object Argument(string s, Type type)
    {
        if (type == typeof(string)) return s;
        if (type == typeof(Vector3))
        {
            // A vector is written without spaces, as "1,0,2.5", because commands are split on
            // spaces.
            var p = s.Split(',').Select(Number).ToArray();
            return new Vector3(p[0], p[1], p[2]);
        }
        // A component argument names a scene object, and the first of its components that is of
        // the wanted type or derived from it is passed, or null.
        if (typeof(Component).IsAssignableFrom(type)) return Find(s)?.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
        // Other engine objects come only from the asset table, so a scene object's name gives null
        // here.
        if (typeof(Object).IsAssignableFrom(type)) return assets.TryGetValue(s, out var asset) ? asset : null;
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }
}
