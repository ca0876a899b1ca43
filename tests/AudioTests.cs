/*
 * Tests the audio code starting from a fresh Menu scene. Each test either calls through Do's
 * script commands and searches the printed output, or calls AudioManager.Get directly. A pool item
 * counts as in use while its "Pool Item" object is active, and Playing reads exactly that, so
 * eviction, freeing and parenting all show up there. Timing checks rest on wait commands, and one
 * test sets Time.timeScale to 0 to show that fades run on unscaled time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests : Run
{
    static AudioManager Audio => AudioManager.Get;
    /// <summary>
    /// An empty array means every pool item has been freed; a single entry lets a test read the one
    /// sound in play.
    /// </summary>
    static AudioSource[] Playing => Engine.Objects.Where(g => g.name == "Pool Item" && g.activeSelf).Select(g => g.GetComponent<AudioSource>()).ToArray();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins from the menu after a tenth
    /// of a second.
    /// </summary>
    public AudioTests()
    {
        Host.Open("Menu");
        Do("wait 0.1");
    }

    [Fact]
    public void OneShotPlaysOnAFreeItemAndIsFreedAfterItsLength()
    {
        var said = Do("call AudioManager PlayOneShotSound SFX pickup 1,0,0 1 1 1");
        Assert.Contains("[audio] pickup on Pool Item at (1.00, 0.00, 0.00) volume 1.00 pitch 1.00 group SFX", said);
        // The last output line is the call's result, and 0 is the value the tests below get for a
        // refused request.
        Assert.NotEqual("0", said.Trim().Split('\n').Last());
        Assert.Single(Playing);
        Do("wait 0.34");
        Assert.Empty(Playing);
        // The delayed play must stay silent through 0.9 s, yet sound within the following 0.2 s.
        Assert.DoesNotContain("pickup", Do("call AudioManager PlayOneShotSoundDelayed SFX pickup 0,0,0 1 0 1", "wait 0.9"));
        Assert.Contains("pickup on Pool Item", Do("wait 0.2"));
    }

    [Fact]
    public void FullPoolGivesTheLeastImportantItemToAMoreImportantSound()
    {
        var far = Host.Clip("pickup");
        for (int i = 0; i < 32; i++) Assert.NotEqual(0ul, Audio.PlayOneShotSound("SFX", far, new Vector3(0, 0, 100 + i), 1, 1, 1));
        // All 32 pickups at z 100 to 131 are taken, and a 33rd of equal weight and farther away is
        // refused rather than evicting one.
        Assert.Equal(0ul, Audio.PlayOneShotSound("SFX", far, new Vector3(0, 0, 200), 1, 1, 1));
        Assert.NotEqual(0ul, Audio.PlayOneShotSound("SFX", Host.Clip("die"), new Vector3(0, 1, -10), 1, 1, 1));
        Assert.Equal(new Vector3(0, 1, -10), Playing.Single(s => s.clip.name == "die").transform.position);
        Assert.NotEqual(0ul, Audio.PlayAudioCue((AudioCue)Host.assets["EMajorNotes"], new Vector3(0, 1, -10)));
        // Two more important requests each took an item, and the farthest pickup, at z 131, is
        // expected to be one of those given up.
        Assert.DoesNotContain(Playing, s => s.transform.position.z == 131);
        Do("wait 0.5");
        Assert.Equal("die", Playing.Single().clip.name);
        Do("wait 0.6");
        Assert.Empty(Playing);
    }

    [Fact]
    public void BadRequestsGiveZeroOrNothing()
    {
        var clip = Host.Clip("pickup");
        Assert.Equal(0ul, Audio.PlayOneShotSound("Nope", clip, Vector3.zero, 1, 1, 1));
        Assert.Equal(0ul, Audio.PlayOneShotSound("SFX", null, Vector3.zero, 1, 1, 1));
        Assert.Equal(0ul, Audio.PlayOneShotSound("SFX", clip, Vector3.zero, 0, 1, 1));
        Assert.Equal(0ul, Audio.PlayAudioCue(ScriptableObject.CreateInstance<AudioCue>(), Vector3.zero));
        Assert.Empty(Playing);
        Assert.Equal(float.MinValue, Audio.GetTrackVolume("Nope"));
        Assert.Null(Audio.GetMixerGroupFromMixerGroupName("Nope"));
        Assert.Same(Host.mixer.FindMatchingGroups("Voice")[0], Audio.GetMixerGroupFromMixerGroupName("Voice"));
    }

    [Fact]
    public void CuePlaysOneOfItsClipsWithinItsRangesThroughThePoolOrOnASource()
    {
        var cue = (AudioCue)Host.assets["EMajorNotes"];
        Assert.NotEqual(0ul, Audio.PlayAudioCue(cue, Vector3.zero));
        var speaker = new GameObject("Speaker").AddComponent<AudioSource>();
        Assert.Contains("on Speaker", Do("call EMajorNotes Play Speaker"));
        // These bounds match the cue's 0.80 to 1.00 volume and 0.95 to 1.05 pitch that
        // InspectorTests reads from the same asset.
        foreach (var source in new[] { Playing.Single(), speaker })
        {
            Assert.Contains(source.clip, cue.audioClips);
            Assert.InRange(source.volume, 0.8f, 1f);
            Assert.InRange(source.pitch, 0.95f, 1.05f);
            Assert.True(source.isPlaying);
        }
        Assert.Equal("SFX", Playing.Single().outputAudioMixerGroup.name);
    }

    [Fact]
    public void TrackFadesOnUnscaledTimeAndANewCallStopsTheFade()
    {
        Audio.SetTrackVolume("SFX", -20, 2);
        Time.timeScale = 0;
        Do("wait 1");
        // With timeScale at 0, the fade can only progress on unscaled time; one second into two,
        // it is expected at -11.15 to one decimal place.
        Assert.Equal(-11.15f, Audio.GetTrackVolume("SFX"), 1);
        Audio.SetTrackVolume("SFX", -5, 0);
        Assert.Equal(-5, Audio.GetTrackVolume("SFX"));
        Do("wait 1.1");
        // The instant set must have stopped the earlier fade, which would otherwise keep moving
        // the level toward -20.
        Assert.Equal(-5, Audio.GetTrackVolume("SFX"));
        Audio.SetTrackVolume("SFX", 5, 1);
        Do("wait 1.1");
        Assert.Equal(5, Audio.GetTrackVolume("SFX"));
    }

    [Fact]
    public void RepeaterPlaysItsCueEveryInterval()
    {
        var said = Do("click Play", "wait 3.1");
        Assert.Equal(5, Count(said, "on Pool Item at (-3.00, 0.50, 4.00)"));
        Assert.All(Playing, s => Assert.Equal(GameObject.Find("InGameAudioPool").transform, s.transform.parent));
    }

    [Fact]
    public void FaderTakesItsGroupToItsLevelOverItsDuration()
    {
        Do("click Play", "wait 1.6");
        // Precision 0 rounds to whole numbers, so the midpoint of -4.44 and 10, 2.78, is compared
        // as 3, which leaves room for the frame the scene load takes.
        Assert.Equal((-4.44f + 10) / 2, Audio.GetTrackVolume("Music"), 0);
        Do("wait 1.6");
        Assert.Equal(10, Audio.GetTrackVolume("Music"));
    }

    [Fact]
    public void MusicStartsAfterItsDelayAndFadesInToItsVolume()
    {
        Do("click Play", "wait 0.52");
        var music = Get<AudioSource>("Music");
        Assert.False(music.isPlaying);
        // The music must start between 0.52 and 0.56 s after the click, at volume 0, and reach 0.8
        // about two seconds later.
        Assert.Contains("music on Music at (0.00, 0.50, 0.00) volume 0.00", Do("wait 0.04"));
        Do("wait 1");
        Assert.Equal(0.4f, music.volume, 1);
        Do("wait 1.1");
        Assert.Equal(0.8f, music.volume);
    }
}
