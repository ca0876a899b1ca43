/*
 * Plays through scene loading, the pause menu and time freezing with the Run harness: Host.Open
 * loads scenes, Do runs input and wait commands, and the asserts read GameManager.Get's state,
 * objects found by name and the forward vectors of rotating objects. GameObject.Find skips objects
 * that are inactive in the hierarchy, so a null result is how these tests see a hidden menu or an
 * unloaded scene.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class GameTests : Run
{
    static GameManager Game => GameManager.Get;
    /// <summary>
    /// Comparing forward vectors before and after a wait shows whether an object turned.
    /// </summary>
    static Vector3 Facing(string name) => GameObject.Find(name).transform.forward;

    [Fact]
    public void PlayLoadsGameNextFrameAndPlaysSoundsUnderItsPool()
    {
        Host.Open("Menu");
        Do("wait 0.1", "click Play");
        // LoadScene only queues the load, so the game root appears one frame later, within the
        // next 0.02 s.
        Assert.Null(GameObject.Find("GameSceneRoot"));
        Do("wait 0.02");
        Assert.NotNull(GameObject.Find("GameSceneRoot"));
        Assert.NotNull(GameObject.Find("01 Managers"));
        Assert.Equal(GameManager.GameState.InGame, Game.gameState);
        Assert.Null(GameObject.Find("Canvas"));
        // The second output line holds the call's result, which must not be 0.
        Assert.NotEqual("0", Do("call AudioManager PlayOneShotSound SFX pickup 0,0,0 1 1 1").Split('\n')[1].Trim());
        Assert.Equal(GameObject.Find("InGameAudioPool").transform, GameObject.Find("Pool Item").transform.parent);
    }

    [Fact]
    public void EscapeFreezesTheGameSceneAndEscapeAgainRestoresIt()
    {
        Play();
        Do("wait 1", "key Escape", "wait 0.1");
        Assert.Equal(GameManager.GameState.PauseMenu, Game.gameState);
        Assert.Null(GameObject.Find("Play"));
        Assert.NotNull(GameObject.Find("Resume"));
        // Pausing must disable the player script and the guard's agent and pause the music, and
        // Gem1 keeping its facing over a second shows its rotation stopped.
        Assert.False(Get<PlayerController>("Player").enabled);
        Assert.False(Get<NavMeshAgent>("Guard").enabled);
        Assert.True(Get<AudioSource>("Music").isPaused);
        var facing = Facing("Gem1");
        Do("wait 1");
        Assert.Equal(facing, Facing("Gem1"));

        Do("key Escape", "wait 0.1");
        Assert.Equal(GameManager.GameState.InGame, Game.gameState);
        Assert.Null(GameObject.Find("Canvas"));
        Assert.True(Get<PlayerController>("Player").enabled);
        Assert.True(Get<NavMeshAgent>("Guard").enabled);
        Assert.True(Get<AudioSource>("Music").isPlaying);
        Assert.NotEqual(facing, Facing("Gem1"));
    }

    [Fact]
    public void EscapeOnMainMenuDoesNothing()
    {
        Host.Open("Menu");
        Do("wait 0.1", "key Escape", "wait 0.1");
        Assert.Equal(GameManager.GameState.MainMenu, Game.gameState);
        Assert.NotNull(GameObject.Find("Play"));
        Assert.Null(GameObject.Find("Resume"));
    }

    [Fact]
    public void PauseRecordsOnlyWhatRanAndResumeRestoresEachAsItWas()
    {
        Play();
        // These extras mix moving and idle bodies, effects and behaviours, so resume has to
        // restore each one to its own earlier state, not to one common state.
        var go = new GameObject("Extras");
        go.transform.parent = GameObject.Find("GameSceneRoot").transform;
        var body = go.AddComponent<Rigidbody>();
        body.velocity = new Vector3(1, 0, 0);
        body.angularVelocity = new Vector3(0, 2, 0);
        var still = new GameObject("Still");
        still.transform.parent = go.transform;
        var kinematic = still.AddComponent<Rigidbody>();
        kinematic.isKinematic = true;
        var body2D = go.AddComponent<Rigidbody2D>();
        body2D.velocity = new Vector2(0, 3);
        body2D.angularVelocity = 4;
        var playing = go.AddComponent<ParticleSystem>();
        playing.Play();
        var stopped = still.AddComponent<ParticleSystem>();
        var silent = go.AddComponent<AudioSource>();
        var animator = go.AddComponent<Animator>();
        var listener = go.AddComponent<AudioListener>();
        var walker = new GameObject("Walker").AddComponent<NavMeshAgent>();
        walker.transform.parent = go.transform.parent;
        walker.destination = new Vector3(0, 0, -5);

        // Pausing must make moving bodies kinematic with zero velocity, pause running particles
        // and disable the animator and the listener.
        Do("key Escape", "wait 0.1");
        Assert.True(body.isKinematic && body2D.isKinematic);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Equal(0, body2D.angularVelocity);
        Assert.True(playing.isPaused);
        Assert.False(animator.enabled || listener.enabled);

        Do("click Resume", "wait 0.02");
        Assert.False(body.isKinematic || body2D.isKinematic);
        // The body that was already kinematic stays so, and the particle system and audio source
        // that never played must not be started.
        Assert.True(kinematic.isKinematic);
        Assert.Equal(new Vector3(1, 0, 0), body.velocity);
        Assert.Equal(new Vector3(0, 2, 0), body.angularVelocity);
        Assert.Equal(new Vector2(0, 3), body2D.velocity);
        Assert.Equal(4, body2D.angularVelocity);
        Assert.True(playing.isPlaying);
        Assert.False(stopped.isPlaying || stopped.isPaused || silent.isPlaying);
        Assert.True(animator.enabled && listener.enabled);
        // The stub agent forgets its target when it is disabled, so this holds only if resume sets
        // the destination again, and two seconds later the walker must have arrived.
        Assert.Equal(new Vector3(0, 0, -5), walker.destination);
        Do("wait 2");
        Assert.Equal(new Vector3(0, 0, -5), walker.transform.position);
    }

    [Fact]
    public void OpeningBothScenesStartsInGame()
    {
        Host.Open("Menu", "Game");
        // Opening both scenes at once logs this message and goes straight to InGame with the menus
        // hidden.
        Assert.Contains("HACK: Disabled menus", Do("wait 0.1"));
        Assert.Equal(GameManager.GameState.InGame, Game.gameState);
        Assert.Null(GameObject.Find("Canvas"));
    }

    [Fact]
    public void TimeScaleFreezeStopsScaledTimeOnly()
    {
        Host.Open("Menu");
        Do("call GameManager TimeScaleFreeze", "call AudioManager SetTrackVolume SFX -20 0.5", "wait 1");
        // Time.time stays 0 while frozen, yet the SFX fade still reaches -20 and the Logo still
        // turns, so both of these run on unscaled time.
        Assert.Equal(0, Time.time);
        Assert.Equal(0, Get<UnityEngine.UI.Slider>("Music").value);
        Assert.Equal(-20, Level("SFX"));
        Assert.NotEqual(new Vector3(0, 0, 1), Facing("Logo"));

        Do("call GameManager TimeScaleUnfreeze", "wait 0.1", "click Play", "wait 0.1", "axis Vertical 1", "call GameManager TimeScaleFreeze");
        Assert.Equal(0.6f, Get<UnityEngine.UI.Slider>("Music").value);
        var at = GameObject.Find("Player").transform.position;
        var facing = Facing("Gem1");
        // Even with Vertical input held, neither the player nor Gem1 may change during a frozen
        // second.
        Do("wait 1");
        Assert.Equal(at, GameObject.Find("Player").transform.position);
        Assert.Equal(facing, Facing("Gem1"));
        Do("call GameManager TimeScaleUnfreeze", "wait 0.1");
        Assert.NotEqual(facing, Facing("Gem1"));
    }

    [Fact]
    public void RotatersTurnBySpeedTimesScaledOrUnscaledTime()
    {
        Play();
        Do("call GameManager EnableMenus");
        Time.timeScale = 0.5f;
        var gem = Facing("Gem1");
        var logo = Facing("Logo");
        Do("wait 1");
        // With timeScale at 0.5, Gem1's turn is expected to be half of Logo's, 12.5 against 25
        // degrees, which matches scaled against unscaled time.
        Assert.Equal(12.5f, Vector3.Angle(gem, Facing("Gem1")), 2);
        Assert.Equal(25f, Vector3.Angle(logo, Facing("Logo")), 2);
    }
}
