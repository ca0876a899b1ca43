using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Owns the menus, the game state and pausing. Pausing works by disabling and recording scene
/// components rather than by changing the time scale.
/// </summary>
public class GameManager : MonoBehaviour
{
    public GameObject menuRootBase;
    public GameObject menuRootMain;
    public GameObject menuRootOptions;

    public GameObject button_Play;
    public GameObject button_Resume;

    /// <summary>
    /// The state decides whether Escape does anything and which pool parent AudioManager uses for
    /// new sounds.
    /// </summary>
    public enum GameState
    {
        MainMenu,
        PauseMenu,
        InGame
    }

    public GameState gameState = GameState.MainMenu;
    private GameObject gameSceneRootObject;

    //Part of prefs. The sliders are put to what these values are on start.
    private float audioVolMaster;
    private float audioVolMusic;
    private float audioVolSFX;
    private float audioVolVoice;
    private float controlsFOV;

    // Sliders in the options menu.
    public Slider sliderVolMaster;
    public Slider sliderVolMusic;
    public Slider sliderVolSFX;
    public Slider sliderVolVoice;

    List<Behaviour> m_pausedComponents = new List<Behaviour>();
    List<ParticleSystem> m_pausedParticleSystems = new List<ParticleSystem>();
    List<AudioListener> m_pausedAudioListeners = new List<AudioListener>();

    List<Rigidbody> m_paused3DBodies = new List<Rigidbody>();
    List<Vector3> m_paused3DBodyVelocities = new List<Vector3>();
    List<Vector3> m_paused3DBodyAngularVelocities = new List<Vector3>();

    List<Rigidbody2D> m_paused2DBodies = new List<Rigidbody2D>();
    List<Vector2> m_paused2DBodyVelocities = new List<Vector2>();
    List<float> m_paused2DBodyAngularVelocities = new List<float>();

    List<UnityEngine.AI.NavMeshAgent> m_pausedAgents = new List<UnityEngine.AI.NavMeshAgent>();
    List<UnityEngine.AI.NavMeshPath> m_pausedAgentPaths = new List<UnityEngine.AI.NavMeshPath>();
    List<Vector3> m_pausedAgentVelocities = new List<Vector3>();
    List<Vector3> m_pausedAgentDestinations = new List<Vector3>();
    
    List<AudioSource> m_pausedAudioSources = new List<AudioSource>();

    //Responsible for handling instance
    private static GameManager _instance = null;
    public static GameManager Get
    {
        get
        {
            if (_instance == null) _instance = (GameManager)FindObjectOfType(typeof(GameManager));
            return _instance;
        }
    }

	public void Start()
	{
        LoadPlayerPrefs();
        menuRootOptions.SetActive(true);
        // Invoke calls by name on a delay, so renaming either method means renaming it in these
        // strings too. Sliders are set at 0.02 s and mixer levels at 0.03 s, so the saved levels are
        // applied last.
        Invoke("InitialiseSettingsSliderValues", 0.02f);
        Invoke("InitialiseAudioMixerLevels", 0.03f);
		GotoMainMenu();
        // Runs after GotoMainMenu, so a detected game scene hides the menus that were just shown.
        DisableMenuIfUserIsEditingGameScene();
	}

    void LoadPlayerPrefs()
    {
        //Load the player's saved settings, with defaults.

        //volumes:
        audioVolMaster  = PlayerPrefs.GetFloat("audioVolMaster", 0.8f);
        // Defaults are linear slider values. Saved values are read back only when a VolumeSlider's
        // playerPrefName uses the same key.
        audioVolMusic   = PlayerPrefs.GetFloat("audioVolMusic", 0.6f);
        audioVolSFX     = PlayerPrefs.GetFloat("audioVolSFX", 0.8f);
        audioVolVoice   = PlayerPrefs.GetFloat("audioVolVoice", 0.8f);

        //controls FOV
        controlsFOV     = PlayerPrefs.GetFloat("controlsFOV", 65f);

    }

    void InitialiseAudioMixerLevels()
    {
        // Converts to decibels: 0.8 gives about -1.94 dB and 0.6 about -4.44 dB. A fade time of 0
        // sets the level immediately.
        AudioManager.Get.SetTrackVolume("Master", Mathf.Log10(audioVolMaster) * 20, 0);
        AudioManager.Get.SetTrackVolume("Music", Mathf.Log10(audioVolMusic) * 20, 0);
        AudioManager.Get.SetTrackVolume("SFX", Mathf.Log10(audioVolSFX) * 20, 0);
        AudioManager.Get.SetTrackVolume("Voice", Mathf.Log10(audioVolVoice) * 20, 0);
    }

    void InitialiseSettingsSliderValues()
    {
        sliderVolMaster.value = audioVolMaster; 
        sliderVolMusic.value = audioVolMusic; 
        sliderVolSFX.value = audioVolSFX; 
        sliderVolVoice.value = audioVolVoice; 
        menuRootOptions.SetActive(false);
    }

    public void DisableMenuIfUserIsEditingGameScene()
    {
        // GameObject.Find only finds active objects.
        gameSceneRootObject = GameObject.Find("GameSceneRoot");
        if (gameSceneRootObject!=null)
        {
            gameState = GameState.InGame;
            DisableMenus();
            Debug.Log("HACK: Disabled menus as a convenience because GameSceneRoot was detected when entering PlayMode.");
        }
        // Called whether or not GameSceneRoot exists. FindGameAudioPoolParent acts only in the
        // InGame state.
        AudioManager.Get.FindGameAudioPoolParent();
    }
    // Commands

    //i.e. the user has hit Esc.
    public void Update()
    {
        CheckForPauseMenuCommand();
    }

    public void GotoOptionsMenu()
    {
        menuRootBase.SetActive(true);
        menuRootMain.SetActive(false);
        menuRootOptions.SetActive(true);
    }

    public void GotoMainMenu()
    {
        menuRootBase.SetActive(true);
        menuRootMain.SetActive(true);
        menuRootOptions.SetActive(false);
    }

    public void CheckForPauseMenuCommand()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does nothing on the main menu. In game it pauses, and from the pause menu it
            // resumes.
            if (gameState!=GameState.MainMenu)
            {
                TogglePauseMenu();
            }
        }
    }

    // The core to making the game freeze in its tracks while the pause menu is open.
    public void PauseGame()
    {
        gameState = GameState.PauseMenu;

        EnableMenus();
        ShowResumeButton();
        gameSceneRootObject = GameObject.Find("GameSceneRoot");

        Transform[] allTransforms = gameSceneRootObject.GetComponentsInChildren<Transform>();
        GameObject[] allGameObjects = new GameObject[allTransforms.Length];
        for (int i=0; i<allTransforms.Length; i++)
        {
            allGameObjects[i] = allTransforms[i].gameObject;
        }

        GameObject go = null;
        Behaviour[] bh = null;
        Behaviour b = null;
        ParticleSystem[] ps = null;
        ParticleSystem p = null;
        AudioListener[] al = null;
        AudioListener a = null;
        AudioSource[] ass = null;
        AudioSource aa = null;
        int count = 0;
        int n = allGameObjects.Length;
        for (int i = 0; i < n; i++)
        {
            go = allGameObjects[i];
            
            if (go.activeInHierarchy)
            {
                // MUST CHECK FOR ACTIVE to not cut-off coroutines and/or show errors.
                //Compiles and stores a list of all individual 3D rigidbodies
                Rigidbody rd = go.GetComponent<Rigidbody>();
                // Only non-kinematic bodies are recorded, so bodies that were already kinematic
                // stay kinematic on resume. Velocities are read before the body is made kinematic
                // and zeroed, and the three lists share an index.
                if (rd != null && rd.isKinematic == false)
                {
                    m_paused3DBodyVelocities.Add(rd.velocity);
                    m_paused3DBodyAngularVelocities.Add(rd.angularVelocity);
                    m_paused3DBodies.Add(rd);

                    rd.isKinematic = true;
                    rd.velocity = Vector3.zero;
                    rd.angularVelocity = Vector3.zero;
                }

                //Compiles and stores a list of all individual 2D rigidbodies
                Rigidbody2D rd2D = go.GetComponent<Rigidbody2D>();
                if (rd2D != null && rd2D.isKinematic == false)
                {
                    m_paused2DBodyVelocities.Add(rd2D.velocity);
                    m_paused2DBodyAngularVelocities.Add(rd2D.angularVelocity);
                    m_paused2DBodies.Add(rd2D);

                    rd2D.isKinematic = true;
                    rd2D.velocity = Vector2.zero;
                    rd2D.angularVelocity = 0f;
                }

                //Compile AND store a list of all enabled MonoBehaviour scripts to disable, and then disable all
                bh = go.GetComponents<Behaviour>();
                count = bh.Length;
                for (int j = 0; j < count; j++)
                {
                    b = bh[j];
                    // Only MonoBehaviours and Animators are disabled. Other Behaviours, such as
                    // cameras, stay enabled.
                    if (b.enabled && (b is MonoBehaviour || b is Animator))
                    {
                        m_pausedComponents.Add(b);
                        b.enabled = false;
                    }
                }

                //Compile AND store a list of all playing ParticleSystems to pause, and then pause all

                ps = go.GetComponents<ParticleSystem>();
                count = ps.Length;
                for (int j = 0; j < count; j++)
                {
                    p = ps[j];
                    // Systems that are already paused or stopped are left out, so resuming does
                    // not start them.
                    if (p.isPlaying && !p.isPaused)
                    {
                        p.Pause();
                        m_pausedParticleSystems.Add(p);
                    }
                }
                
                //Compile AND store a list of all playing AudioSources to pause, and then pause all
                ass = go.GetComponents<AudioSource>();
                count = ass.Length;
                for (int j = 0; j < count; j++)
                {
                    aa = ass[j];
                    // Only playing sources are recorded, so resuming does not start sources that
                    // were stopped.
                    if (aa.isPlaying)
                    {
                        m_pausedAudioSources.Add(aa);                         
                        aa.Pause();
                    }
                }


                //Compile AND store a list of all enabled AudioListeners to disable, and then disable all
                al = go.GetComponents<AudioListener>();
                count = al.Length;
                for (int j = 0; j < count; j++)
                {
                    a = al[j];
                    // Only enabled listeners are recorded, so listeners that were off stay off.
                    if (a.enabled)
                    {
                        a.enabled = false;
                        m_pausedAudioListeners.Add(a);
                    }
                }

                UnityEngine.AI.NavMeshAgent agent = go.GetComponent<UnityEngine.AI.NavMeshAgent>();
                // The velocity and destination are stored, because disabling the agent clears its
                // path. They are restored on resume after the agent is enabled again.
                if (agent != null && agent.enabled)
                {
                    m_pausedAgents.Add(agent);
                    m_pausedAgentVelocities.Add(agent.velocity);
                    m_pausedAgentDestinations.Add(agent.destination);
                    agent.enabled = false;
                }

            }
        }
    }

    /// <summary>
    /// Restores everything PauseGame recorded. Entries destroyed while paused are null and are
    /// skipped. Every list is cleared so the next pause starts empty.
    /// </summary>
    public void UnPauseGame()
    {
        //Unpausing MonoBehaviours and Animators
        Behaviour b = null;
        int count = m_pausedComponents.Count;
        for (int i = 0; i < count; i++)
        {
            b = m_pausedComponents[i];
            if (b != null)
                b.enabled = true;
        }  
        m_pausedComponents.Clear();

        //Unpausing 3D Rigidbodies
        Rigidbody rb = null;
        count = m_paused3DBodies.Count;
        for (int i=0; i<count; i++)
        {
            rb = m_paused3DBodies[i];
            if (rb != null)
            {
                // Kinematic is cleared first so that the restored velocities take effect.
                rb.isKinematic = false;
                rb.velocity = m_paused3DBodyVelocities[i];
                rb.angularVelocity = m_paused3DBodyAngularVelocities[i];
                rb.WakeUp();
            }
        }
        m_paused3DBodies.Clear();
        m_paused3DBodyVelocities.Clear();
        m_paused3DBodyAngularVelocities.Clear();

        //Unpausing 2D Rigidbodies
        Rigidbody2D rb2D = null;
        count = m_paused2DBodies.Count;
        for (int i = 0; i < count; i++)
        {
            rb2D = m_paused2DBodies[i];
            if (rb2D != null)
            {
                rb2D.isKinematic = false;
                rb2D.velocity = m_paused2DBodyVelocities[i];
                rb2D.angularVelocity = m_paused2DBodyAngularVelocities[i];
                rb2D.WakeUp();
            }
        }
        m_paused2DBodies.Clear();
        m_paused2DBodyVelocities.Clear();
        m_paused2DBodyAngularVelocities.Clear();

        //Unpausing ParticleSystems
        count = m_pausedParticleSystems.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_pausedParticleSystems[i] != null)
                m_pausedParticleSystems[i].Play();
        }
        m_pausedParticleSystems.Clear();

        //Unpausing AudioSources
        AudioSource aa = null;
        count = m_pausedAudioSources.Count;
        for (int i = 0; i < count; i++)
        {
            aa = m_pausedAudioSources[i];
            if (aa != null)
                aa.UnPause();
        }
        m_pausedAudioSources.Clear();

        //Unpausing AudioListeners
        AudioListener al = null;
        count = m_pausedAudioListeners.Count;
        for (int i = 0; i < count; i++)
        {
            al = m_pausedAudioListeners[i];
            if (al != null)
                al.enabled = true;
        }
        m_pausedAudioListeners.Clear();

        UnityEngine.AI.NavMeshAgent agent = null;
        count = m_pausedAgents.Count;
        for (int i = 0; i < count; i++)
        {
            agent = m_pausedAgents[i];
            if (agent != null)
            {
                // The agent is enabled before its destination and velocity are set, because a
                // disabled agent cannot take them.
                agent.enabled = true;
                agent.destination = m_pausedAgentDestinations[i];
                agent.velocity = m_pausedAgentVelocities[i];
            }
        }
        m_pausedAgents.Clear();
        m_pausedAgentVelocities.Clear();
        m_pausedAgentDestinations.Clear();
        m_pausedAgentPaths.Clear();


        menuRootBase.SetActive(false);

        gameState = GameState.InGame;
    }

    public void TogglePauseMenu()
    {
        // Any state other than InGame unpauses. CheckForPauseMenuCommand keeps the main menu from
        // reaching this.
        if (gameState == GameState.InGame)
        {
            PauseGame();
        }
        else
        {
            UnPauseGame();
        }
    }

    //Swaps the play button for the resume button once a game session has begun.
    public void ShowResumeButton()
    {
        button_Play.SetActive(false);
        button_Resume.SetActive(true);
    }

    public void ChangeScene(string sceneName)
    {
        // Additive loading keeps this scene and its menus loaded. The state is set to InGame
        // before the load finishes, so AudioManager's sceneLoaded handler sees InGame and looks up
        // the game pool.
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);

        gameState = GameState.InGame;
    }

    public void EnableMenus()
    {
        menuRootBase.SetActive(true);
    }

    public void DisableMenus()
    {
        menuRootBase.SetActive(false);
    }

    public void QuitGame()
    {
        // If we are running in a standalone build of the game
        Application.Quit();
    }

    /// <summary>
    /// A timeScale of 0 also halts WaitForSeconds and Invoke. AudioManager's track fades use
    /// unscaled time and keep running.
    /// </summary>
    public void TimeScaleFreeze()
    {
        Time.timeScale = 0f;
    }

    public void TimeScaleUnfreeze()
    {
        Time.timeScale = 1f;
    }

}
