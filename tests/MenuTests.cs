/*
 * Opens the menu scene before each test, with the empty settings file that Run sets up, so sliders
 * start from their defaults. Tests click buttons and move sliders through Do, then check the menu
 * objects, the mixer levels and the stored settings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Run
{
    public MenuTests() => Host.Open("Menu");

    [Fact]
    public void StartLoadsDefaultsIntoSlidersAndMixerAndShowsMainMenu()
    {
        Do("wait 0.1");
        Assert.Equal(new[] { 0.8f, 0.6f, 0.8f, 0.8f }, new[] { "Master", "Music", "SFX", "Voice" }.Select(n => Get<Slider>(n).value));
        // The expected levels match 20·log10 of the slider value: 0.6 gives -4.437 and 0.8 gives
        // -1.938.
        Assert.Equal(-4.437f, Level("Music"), 3);
        Assert.Equal(-1.938f, Level("Voice"), 3);
        Assert.True(GameObject.Find("Play").activeInHierarchy);
        Assert.Null(GameObject.Find("OptionsMenu"));
    }

    [Fact]
    public void OptionsAndBackSwapTheMenus()
    {
        Do("wait 0.1", "click Options");
        Assert.NotNull(GameObject.Find("OptionsMenu"));
        Assert.Null(GameObject.Find("MainMenu"));
        Do("click Back");
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Null(GameObject.Find("OptionsMenu"));
    }

    [Fact]
    public void SliderSetsLevelAndIsReadBackOnNextStart()
    {
        Do("wait 0.1", "click Options", "slider Music 0.5");
        Assert.Equal(-6.021f, Level("Music"), 3);
        // Reopening the menu keeps the same settings file, so the next start reads this value
        // back.
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("audioVolMusic", 0));

        Host.Open("Menu");
        Do("wait 0.1");
        Assert.Equal(0.5f, Get<Slider>("Music").value);
        Assert.Equal(-6.021f, Level("Music"), 3);
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        // The click on Resume is refused with a message because the button is not in the menu.
        Assert.Contains("Resume is not on screen", Do("wait 0.1", "click Resume"));
        Do("click Quit");
        Assert.True(Engine.quit);
    }
}
