/*
 * Runs the program end to end through its scene engine. Each test writes chart files into a fresh
 * temporary folder, loads the MainMenu or Player scene, and advances frames with Engine.Step. It
 * then checks scene objects and the captured console output. Play is the shared setup for Player
 * tests: it points the static ListDirectory.path at the written chart before the scene loads. Menu
 * prompts are answered by feeding console input through a StringReader.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

// The engine, the scenes and ListDirectory.path are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty folder, and
    /// Dispose removes that folder with its contents.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Collects everything the program writes to the console so tests can search it with Contains.
    /// It keeps growing across all steps of one test.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        Scenes.Register();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    /// <summary>Writes the chart, opens Player with it and runs its first frame.</summary>
    LoadChart Play(params string[] lines)
    {
        // Player reads its chart only through this static path, so the path must be set before the
        // scene loads.
        ListDirectory.path = Path.Combine(dir, "chart.nv");
        File.WriteAllLines(ListDirectory.path, lines);
        Engine.Load("Player");
        // A zero step runs the first frame without advancing time, which is enough to build the
        // chart's objects.
        Engine.Step(0);
        return GameObject.Find("Chart").GetComponent<LoadChart>();
    }

    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void TypedChartOpensPlayerAndEmptyLineQuits()
    {
        string chart = Path.Combine(dir, "song.nv");
        File.WriteAllText(chart, "BPM_INIT 120");
        // The menu gets three answers: the folder to list, a name that does not exist (reported,
        // then asked again), and the real chart.
        Console.SetIn(new StringReader(dir + "\nmissing.nv\nsong.nv\n"));
        Engine.Load("MainMenu");
        Engine.Step(0);

        Assert.Contains("No such file or folder: missing.nv", output.ToString());
        Assert.Contains("  song.nv", output.ToString());
        Assert.Contains("True " + chart, output.ToString());
        Assert.Equal(chart, ListDirectory.path);
        Assert.NotNull(GameObject.Find("Chart"));

        // An empty line at the menu quits: the menu reports False and the engine stops running.
        Console.SetIn(new StringReader("\n"));
        Engine.Load("MainMenu");
        Engine.Step(0);
        Assert.Contains("False ", output.ToString());
        Assert.False(Engine.running);
    }

    [Fact]
    public void ChartIsParsedPlacedAndCounted()
    {
        // A locale with a decimal comma reads the chart's dotted values the same way.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        LoadChart chart = Play(
            "BPM_INIT 120",
            "OFFSET 0.5",
            "N T 1 X 5 H L W 3",
            "N TD 1/2 X 2/8 H R W 3",
            "T T 2 X 10 H L W 3 T2D 1",
            "B B 60",
            "TR TD 1/2 X 20 H R W 6 T2 5",
            "G T 4 X 5 H L W 3 T2D 1",
            "G T 5 X 5 H R W 3 T2D 1 X2 15");
        CultureInfo.CurrentCulture = culture;

        // TD values are relative, so the second line lands at 1.25. X 2/8 splits one line into two
        // notes at the same time. A glissando without X2 keeps 0 as its end position.
        Assert.Equal("Note:1-0@5>0L Note:1.25-0@2>0R Note:1.25-0@8>0R Tenuto:2-3@10>0L Trill:3-5@20>0R Glissando:4-5@5>0L Glissando:5-6@5>15R",
            string.Join(" ", chart.Notes.Select(n => $"{n.Type}:{n.Timing}-{n.Timing2}@{n.X_pos}>{n.X_pos2}{(n.Hand ? "R" : "L")}")));
        Assert.Equal(7, chart.totalnote);
        Assert.Equal(13, chart.totalexscore);

        GameObject note = GameObject.Find("Note_L(Clone)");
        // Timing 1 sits at y 85 and the tenuto at timing 2 sits at y 205, so one second spans 120
        // units.
        Assert.Equal(-5.3968f, note.transform.position.x, 3);
        Assert.Equal(85, note.transform.position.y, 3);
        Assert.Equal(0.6349f, note.transform.localScale.x, 3);
        Assert.True(note.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(205, GameObject.Find("Tenuto_L(Clone)").transform.position.y, 3);
        GameObject rect = GameObject.Find("Rect_L(Clone)");
        Assert.Equal(175, rect.transform.position.y, 3);
        Assert.Equal(15, rect.transform.localScale.y, 3);
        Assert.Equal(5.0794f, GameObject.Find("Trill_R(Clone)").transform.position.x, 3);

        // Only the glissando given an X2 gets a drawn strip; the L one without X2 has none.
        Assert.Null(GameObject.Find("Rect_gli_L(Clone)"));
        GameObject strip = GameObject.Find("Rect_gli_R(Clone)");
        Assert.True(strip.GetComponent<MeshRenderer>().enabled);
        Vector3 end = strip.GetComponent<MeshFilter>().mesh.vertices[2];
        Assert.Equal(0.0952f, end.x, 3);
        Assert.Equal(385, end.y, 3);

        GameObject bar = chart.Object_Judge_Bar;
        Assert.Equal(4.4444f, bar.transform.localScale.x, 3);
        Assert.Equal(-4.4444f, bar.transform.position.y, 3);
        Assert.True(bar.GetComponent<SpriteRenderer>().enabled);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void MusicAndMovieBesideTheChartArePlayed()
    {
        // MUSIC names are resolved beside the chart, so the file is written into the same folder.
        File.WriteAllText(Path.Combine(dir, "song.ogg"), "OggS");
        Play("MUSIC song.ogg", "N T 1 X 5 H L W 3");
        Assert.Contains("Speaker plays song.ogg", output.ToString());
        Assert.True(GameObject.Find("generic_background").GetComponent<SpriteRenderer>().enabled);

        string movie = Path.Combine(dir, "movie.mp4");
        // An empty file is enough for the movie; its full path becomes the video URL.
        File.WriteAllText(movie, "");
        Play("MOVIE movie.mp4", "N T 1 X 5 H L W 3");
        VideoPlayer video = GameObject.Find("Background Image").GetComponent<VideoPlayer>();
        Assert.Equal(movie, video.url);
        Assert.Equal(0.3f, video.targetCameraAlpha);
        Assert.Contains("Background Image plays " + movie, output.ToString());
    }

    [Fact]
    public void ComboAndScoreCountNotesPastTheBar()
    {
        Play("N T 1 X 5 H L W 3",
            "T T 1 X 10 H R W 3 T2D 1",
            "TR T 1 X 15 H L W 3 T2 3",
            "G T 2 X 20 H R W 3 T2D 1");
        Assert.Equal("0", Text("combo"));

        // The expected scores are fractions of 1000000 with truncation: 2/21 gives 95238 here and
        // 11/21 gives 523809 next. The score reaches exactly 1000000 once all four notes count.
        Engine.Step(1.5f);
        Assert.Equal("1", Text("combo"));
        Assert.Equal("95238", Text("score"));

        Engine.Step(1);
        Assert.Equal("3", Text("combo"));
        Assert.Equal("523809", Text("score"));

        Engine.Step(1);
        Assert.Equal("4", Text("combo"));
        Assert.Equal("1000000", Text("score"));
    }

    [Fact]
    public void EscapeGoesBackToTheMenu()
    {
        Play("N T 1 X 5 H L W 3");
        // Escape leaves Player for MainMenu, so the chart object no longer exists.
        Input.Press(KeyCode.Escape);
        Engine.Step(0.1f);
        Assert.Null(GameObject.Find("Chart"));

        // With no input left, the menu's next frame still prints its Load File prompt.
        Console.SetIn(new StringReader(""));
        Engine.Step(0);
        Assert.Contains("Load File", output.ToString());
    }
}
