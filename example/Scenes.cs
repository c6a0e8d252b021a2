// The host's part: builds each scene's objects in code, as Unity's scene files would hold them, and
// runs the frame loop from MainMenu.
using TMPro;
using UnityEngine;
using UnityEngine.Video;

// Registration must come before Run, which loads MainMenu at once by indexing Engine.Scenes; a
// name that was never registered throws KeyNotFoundException.
Scenes.Register();
Engine.Run("MainMenu");

public static class Scenes
{
    public static void Register()
    {
        // Each key is the scene name that Engine.Load looks up, so SceneManager.LoadScene must use
        // these exact strings.
        Engine.Scenes["MainMenu"] = MainMenu;
        Engine.Scenes["Player"] = Player;
    }

    static void MainMenu()
    {
        new GameObject("Menu").AddComponent<ListDirectory>();
    }

    static void Player()
    {
        new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 5;
        // Every LoadChart field is set while the scene is built, so its Awake and Start, which run
        // only in the next Engine.Step, see them all filled.
        LoadChart chart = new GameObject("Chart").AddComponent<LoadChart>();
        chart.Object_Glissando_L = Sprite("Glissando_L");
        chart.Object_Glissando_R = Sprite("Glissando_R");
        chart.Object_Note_L = Sprite("Note_L");
        chart.Object_Note_R = Sprite("Note_R");
        chart.Object_Tenuto_L = Sprite("Tenuto_L");
        chart.Object_Tenuto_R = Sprite("Tenuto_R");
        chart.Object_Trill_L = Sprite("Trill_L");
        chart.Object_Trill_R = Sprite("Trill_R");
        chart.Object_Judge_Bar = Sprite("Judge_Bar");
        // The judge bar's bounds then come out 4 by 0.25 at scale 1, since SpriteRenderer bounds
        // are its size times localScale.
        chart.Object_Judge_Bar.GetComponent<SpriteRenderer>().size = new Vector2(4, 0.25f);
        chart.Object_Rect_L = Sprite("Rect_L");
        chart.Object_Rect_R = Sprite("Rect_R");
        chart.Object_Rect_tr_L = Sprite("Rect_tr_L");
        chart.Object_Rect_tr_R = Sprite("Rect_tr_R");
        chart.Object_Rect_gli_L = Strip("Rect_gli_L");
        chart.Object_Rect_gli_R = Strip("Rect_gli_R");
        new GameObject("Speaker").AddComponent<AudioSource>();
        Sprite("generic_background");
        new GameObject("Background Image").AddComponent<VideoPlayer>();
        // The TMPro stub prints each changed text after its object's name, so combo and score
        // label those console lines.
        new GameObject("combo").AddComponent<TextMeshProUGUI>();
        new GameObject("score").AddComponent<TextMeshProUGUI>();
    }

    /// <summary>A blank sprite, hidden until a script enables it.</summary>
    static GameObject Sprite(string name)
    {
        GameObject sprite = new GameObject(name);
        sprite.AddComponent<SpriteRenderer>().enabled = false;
        return sprite;
    }

    /// <summary>
    /// Like Sprite, but with a MeshFilter whose mesh is left null and a hidden MeshRenderer.
    /// </summary>
    static GameObject Strip(string name)
    {
        GameObject strip = new GameObject(name);
        strip.AddComponent<MeshFilter>();
        strip.AddComponent<MeshRenderer>().enabled = false;
        return strip;
    }
}
