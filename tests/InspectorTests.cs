/*
 * Tests RangedFloat's random draw and the inspector drawer that the harness prints with show and
 * edits with drag, both on the EMajorNotes cue and on a ScriptableObject whose RangedFloat has no
 * range attribute.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InspectorTests : Run
{
    public class Plain : ScriptableObject
    {
        public RangedFloat span = new RangedFloat(0.25f, 0.5f);
    }

    [Fact]
    public void RandomInRangeDrawsBetweenMinAndMax()
    {
        var range = new RangedFloat(2, 3);
        var draws = Enumerable.Range(0, 200).Select(_ => range.RandomInRange()).ToArray();
        Assert.All(draws, d => Assert.InRange(d, 2f, 3f));
        // A spread above 0.5 over 200 draws rules out a fixed or narrow result.
        Assert.True(draws.Max() - draws.Min() > 0.5f);
    }

    [Fact]
    public void DrawerShowsMinMaxAndSliderAndWritesOnlyADrag()
    {
        Host.Open("Menu");
        var cue = (AudioCue)Host.assets["EMajorNotes"];
        var shown = Do("show EMajorNotes");
        Assert.Contains("label at x 150: 0.80\n  label at x 360: 1.00\n  slider at x 190 from 0.00 to 1.00, thumbs at 0.80 and 1.00", shown);
        Assert.Contains("label at x 150: 0.95\n  label at x 360: 1.05\n  slider at x 190 from 0.00 to 2.00, thumbs at 0.95 and 1.05", shown);
        // Every line after the first must match on a second show, so drawing changes nothing.
        Assert.Equal(shown.Split('\n').Skip(1), Do("show EMajorNotes").Split('\n').Skip(1));

        Do("drag EMajorNotes _volume 0.2 0.9", "drag EMajorNotes _pitch -1 3");
        Assert.Contains("label at x 150: 0.20\n  label at x 360: 0.90", Do("show EMajorNotes"));
        var volumes = Enumerable.Range(0, 100).Select(_ => cue.volume).ToArray();
        Assert.InRange(volumes.Min(), 0.2f, 0.9f);
        Assert.InRange(volumes.Max(), 0.2f, 0.9f);
        // The pitch drag to -1 and 3 is shown as 0.00 and 2.00, the limits of that slider.
        Assert.Contains("label at x 150: 0.00\n  label at x 360: 2.00", Do("show EMajorNotes"));

        Host.assets["Plain"] = ScriptableObject.CreateInstance<Plain>();
        // Without a range attribute, the slider runs from 0 to 1.
        Assert.Contains("from 0.00 to 1.00, thumbs at 0.25 and 0.50", Do("show Plain"));
    }
}
