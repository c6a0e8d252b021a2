/*
 * Parses the chart file picked in the dialog scene into Note objects timed in seconds, spawns
 * sprites and meshes for them along the y axis at speed world units per second, then scores
 * against them. Awake reads the lines, and Start calls RenderChart, which parses, spawns, sizes
 * the judge bar and starts music or movie. Update then raises this object at the same speed and
 * recounts combo and score from the notes behind the judge threshold, with the same weights
 * RenderChart summed into totalexscore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Video;
using TMPro;
using System.IO;
using System.Globalization;

public class LoadChart : MonoBehaviour
{
    /// <summary>
    /// Filled by RenderChart and scanned by Update each frame; never cleared, so a second
    /// RenderChart call appends a second copy.
    /// </summary>
    public List<Note> Notes = new List<Note>();

    private string[] chartdata;

    public GameObject Object_Glissando_L;
    public GameObject Object_Glissando_R;
    public GameObject Object_Note_L;
    public GameObject Object_Note_R;
    public GameObject Object_Tenuto_L;
    public GameObject Object_Tenuto_R;
    public GameObject Object_Trill_L;
    public GameObject Object_Trill_R;
    public GameObject Object_Judge_Bar;
    public GameObject Object_Rect_L;
    public GameObject Object_Rect_R;
    public GameObject Object_Rect_tr_L;
    public GameObject Object_Rect_tr_R;
    public GameObject Object_Rect_gli_L;
    public GameObject Object_Rect_gli_R;

    public double offset = 0;
    public double bar_y_offset = 0;
    /// <summary>
    /// Sum of per-type weights over all notes (Note 1, Tenuto 4, Trill 5, Glissando 0.5), used as
    /// the score's divisor in Update.
    /// </summary>
    public double totalexscore = 0;
    public int totalnote = 0;
    /// <summary>
    /// SILENT unless a MUSIC or MOVIE line appears; the last such line wins.
    /// </summary>
    public string mode;
    public string file_dir;
    public string base_dir;
    public double speed;
    

    /// <summary>
    /// Reads a plain number or a fraction a/b with invariant culture, so "3/4" gives 0.75 and "2.5"
    /// gives 2.5; parts after a second slash are ignored and a zero denominator yields infinity.
    /// </summary>
    double ParseDoubleFromString(string str)
    {
        string[] substr = str.Split('/');
        if (substr.Length == 1)
            return Convert.ToDouble(substr[0], CultureInfo.InvariantCulture);
        else
            return Convert.ToDouble(substr[0], CultureInfo.InvariantCulture) / Convert.ToDouble(substr[1], CultureInfo.InvariantCulture);
    }
    
   
    void Awake()
    {
        speed = 60;
        // Set by the dialog scene; entering this scene without it leaves it null, and
        // File.ReadAllLines then throws.
        string path = ListDirectory.path;
        // The platform's separator is appended, so later file names are joined with it.
        base_dir = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
        Debug.Log(base_dir);
        chartdata = File.ReadAllLines(path);
        
    }

    // Load routine
    public void RenderChart()
    {
        mode = "SILENT";
        // Reference for relative (TD) notes: the last note's start, or the beat opened by the last
        // B line.
        double t = 0;
        // Time in seconds of the next beat boundary, advanced by one beat length at a time.
        double next_beat = 0;

        offset = 0;
        double tempo = 150;

        totalexscore = 0;
        totalnote = 0;

        foreach (string line in chartdata)
        {
            // '/' is not a delimiter, so fractions and multi-lane positions stay in one field.
            char[] delimiter = { ' ', ';', ',', '\r', '\t', '\n' };
            string[] words = line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

            if (words != null && words.Length >= 1)
            {
                if (words[0].Equals("MUSIC"))
                {
                    mode = "MUSIC";
                    file_dir = base_dir + words[1];
                }
                if (words[0].Equals("MOVIE"))
                {
                    mode = "MOVIE";
                    file_dir = base_dir + words[1];
                }
                if (words[0].Equals("BPM_INIT"))
                {
                    tempo = Convert.ToDouble(words[1], CultureInfo.InvariantCulture);
                    next_beat = 60 / tempo;
                }
                if (words[0].Equals("OFFSET"))
                {
                    offset = Convert.ToDouble(words[1], CultureInfo.InvariantCulture);
                }
                // Fields used: 1 relative flag, 2 time, 4 lanes, 6 hand, 8 width, and for long
                // notes 9 relative flag, 10 end time and 12 end lanes.
                if (words[0].Equals("N") || words[0].Equals("T") || words[0].Equals("TR") || words[0].Equals("G"))
                {
                    Note note = new Note();
                    if (words[0].Equals("N"))
                        note.Type = "Note";
                    if (words[0].Equals("T"))
                        note.Type = "Tenuto";
                    if (words[0].Equals("TR"))
                        note.Type = "Trill";
                    if (words[0].Equals("G"))
                        note.Type = "Glissando";

                    double timing;
                    // A plain number is seconds; a fraction is beats at the current tempo, so at
                    // 150 BPM "1/2" gives 0.5 * 60 / 150 = 0.2 s.
                    if (words[2].IndexOf('/') == -1)
                        timing = Convert.ToDouble(words[2], CultureInfo.InvariantCulture);
                    else
                        timing = ParseDoubleFromString(words[2]) * 60d / tempo;

                    // E.g. t 1.0 and a time of 0.2 give 1.2.
                    if (words[1].Equals("TD"))
                        timing += t;
                    note.Timing = timing;
                    note.Hand = words[6].Equals("R");
                    note.Width = Convert.ToInt32(words[8]);

                    if (!words[0].Equals("N"))
                    {
                        double timing2 = 0;
                        // With fewer than 11 fields the end time stays 0.
                        if (words.Length >= 11)
                        {
                            if (words[10].IndexOf('/') == -1)
                                timing2 = Convert.ToDouble(words[10], CultureInfo.InvariantCulture);
                            else
                                timing2 = ParseDoubleFromString(words[10]) * 60d / tempo;

                            // T2D measures the end from this note's own start, not from t.
                            if (words[9].Equals("T2D"))
                                timing2 += note.Timing;
                        }
                        note.Timing2 = timing2;
                    }

                    string[] xpos_array = words[4].Split('/');
                    string[] xpos2_array = null;
                    // words[12] is indexed in step with words[4], so it needs at least as many '/'
                    // entries or indexing throws.
                    if (words[0].Equals("G") && words.Length >= 13)
                        xpos2_array = words[12].Split('/');
                    
                    
                    // One Note per listed lane, e.g. "3/10" yields notes at lanes 3 and 10 sharing
                    // every other field.
                    for (int i = 0; i < xpos_array.Length; i++)
                    {
                        // "Clone" so it doesn't just reference the "note" object itself...
                        Note newNote = note.Clone();
                        newNote.X_pos = Convert.ToInt32(xpos_array[i]);
                    
                        if (words[0].Equals("G") && words.Length >= 13)
                            newNote.X_pos2 = Convert.ToInt32(xpos2_array[i]);
                    
                        Notes.Add(newNote);
                    }
                    // Only the start time moves t, so a following TD note counts from this note's
                    // start.
                    t = timing;
                }

                // B sets BPM and TD sets beat length in seconds (0.5 means 120 BPM); then a beat
                // opens: at 120 BPM with next_beat 1.0, next_beat becomes 1.5 and t becomes 1.0.
                if (words[0].Equals("B"))
                {
                    if (words[1].Equals("B"))
                        tempo = Convert.ToDouble(words[2], CultureInfo.InvariantCulture);
                    if (words[1].Equals("TD"))
                        tempo = 60 / Convert.ToDouble(words[2], CultureInfo.InvariantCulture);
                    next_beat += 60 / tempo;
                    t = next_beat - 60 / tempo;
                }
                // After every non-empty line, next_beat is pushed past t with a 0.0001 s
                // tolerance, so a note exactly on a boundary moves the grid on by a beat.
                while (t > next_beat - 0.0001)
                {
                    next_beat += 60 / tempo;
                }
            }
        }
        
        foreach (Note note in Notes)
        {
            GameObject obj_body = null, obj_tend = null, obj_line = null, obj_mesh = null;

            // orthographicSize is half the view height and screen_width half its width; one lane
            // unit is screen_width / 14, so X_pos 0 with width 2 centers at -screen_width and lane
            // center 15 at 0.
            float screen_size = GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize;
            float screen_width = Screen.width / (float) Screen.height * screen_size;

            // x = (x position - 15) * screen_width / 14
            float x = (note.X_pos + note.Width / 2f - 15) * screen_width / 14;
            
            // At speed 60 and no offset, a note at 2 s sits 120 units above -orthographicSize.
            float note_start = (float) (note.Timing + offset) * (float) speed - screen_size;
            float note_end = (float) (note.Timing2 + offset) * (float) speed - screen_size;

            float note_width = note.Width * screen_width / 14 / 3;
            float bar_height = screen_width / 14;

            Vector3 note_position = new Vector3(x, note_start, -5);
            Vector3 note_end_position = new Vector3(x, note_end, -5);
            Vector3 long_note_position = new Vector3(x, (note_start + note_end) / 2, 5);
            Mesh mesh = new Mesh();

            if (note.Type.Equals("Note"))
            {
                if (!note.Hand)
                    obj_body = Instantiate(Object_Note_L, note_position, Quaternion.identity);
                else
                    obj_body = Instantiate(Object_Note_R, note_position, Quaternion.identity);
            }
            if (note.Type.Equals("Tenuto"))
            {
                // Tenuto reuses the glissando head sprite; both long types share the tenuto end
                // marker.
                if (!note.Hand)
                {
                    obj_body = Instantiate(Object_Glissando_L, note_position, Quaternion.identity);
                    obj_tend = Instantiate(Object_Tenuto_L, note_end_position, Quaternion.identity);
                    obj_line = Instantiate(Object_Rect_L, long_note_position, Quaternion.identity);
                }
                else
                {
                    obj_body = Instantiate(Object_Glissando_R, note_position, Quaternion.identity);
                    obj_tend = Instantiate(Object_Tenuto_R, note_end_position, Quaternion.identity);
                    obj_line = Instantiate(Object_Rect_R, long_note_position, Quaternion.identity);
                }
            }
            if (note.Type.Equals("Trill"))
            {
                if (!note.Hand)
                {
                    obj_body = Instantiate(Object_Trill_L, note_position, Quaternion.identity);
                    obj_tend = Instantiate(Object_Tenuto_L, note_end_position, Quaternion.identity);
                    obj_line = Instantiate(Object_Rect_tr_L, long_note_position, Quaternion.identity);
                }
                else
                {
                    obj_body = Instantiate(Object_Trill_R, note_position, Quaternion.identity);
                    obj_tend = Instantiate(Object_Tenuto_R, note_end_position, Quaternion.identity);
                    obj_line = Instantiate(Object_Rect_tr_R, long_note_position, Quaternion.identity);
                }
            }
            if (note.Type.Equals("Glissando"))
            {
                // dashedligne horizontal length: 0.9 * note.width * screen size / 14
                // line vertical length: note.start to note.end
                // anydir margin = 0.05 * note.width * screen size / 14

                float g_x = (note.X_pos + 0.05f * note.Width - 15) * screen_width / 14;
                float g_x_2 = (note.X_pos + 0.95f * note.Width - 15) * screen_width / 14;

                float g_x2 = (note.X_pos2 - 15f + 0.05f * note.Width) * screen_width / 14;
                float g_x2_2 = (note.X_pos2 + 0.95f * note.Width - 15) * screen_width / 14;
                
                // The quad is built only when X_pos2 is positive, so a glissando lacking field 12
                // or ending at lane 0 shows just its head.
                if (!note.Hand) {
                    obj_body = Instantiate(Object_Glissando_L, note_position, Quaternion.identity);
                    if (note.X_pos2 > 0)
                        obj_mesh = Instantiate(Object_Rect_gli_L);
                }
                else {
                    obj_body = Instantiate(Object_Glissando_R, note_position, Quaternion.identity);
                    if (note.X_pos2 > 0)
                        obj_mesh = Instantiate(Object_Rect_gli_R);
                }

                if (note.X_pos2 > 0) {
                    obj_mesh.GetComponent<MeshFilter>().mesh = mesh;

                    // Vertices 0 and 1 are the start edges, 2 and 3 the end-lane edges at the end
                    // time, each inset 5% of the width, so the quad can slant across lanes.
                    Vector3[] verticesA = new Vector3[] {
                        new Vector3(g_x, note_start, -5),
                        new Vector3(g_x_2, note_start, -5),
                        new Vector3(g_x2, note_end, -5),
                        new Vector3(g_x2_2, note_end, -5)
                    };
                    mesh.vertices = verticesA;

                    int[] triangles = new int[] { 0, 2, 1, 2, 3, 1 };
                    mesh.triangles = triangles;

                    Vector3[] normals = new Vector3[] {
                        -Vector3.forward,
                        -Vector3.forward,
                        -Vector3.forward,
                        -Vector3.forward
                    };
                    mesh.normals = normals;

                    Vector2[] uv = new Vector2[] {
                        new Vector2(0, 0),
                        new Vector2(1, 0),
                        new Vector2(0, 1),
                        new Vector2(1, 1)
                    };
                    mesh.uv = uv;
                }
            }
            if (obj_body != null)
            {
                obj_body.transform.localScale = new Vector3(note_width, bar_height);
                obj_body.GetComponent<SpriteRenderer>().enabled = true;
            }
            if (obj_tend != null)
            {
                obj_tend.transform.localScale = new Vector3(note_width, bar_height);
                obj_tend.GetComponent<SpriteRenderer>().enabled = true;
            }
            if (obj_line != null)
            {
                // Its height scale follows duration: a 120-unit span gives 30.
                obj_line.transform.localScale = new Vector3(note_width, (note_end - note_start) / 4);
                obj_line.GetComponent<SpriteRenderer>().enabled = true;
            }
            if (obj_mesh != null) {
                obj_mesh.GetComponent<MeshRenderer>().enabled = true;
            }

            // Each lane's Note counts separately; these weights must match Update's or a full
            // clear misses 1000000.
            totalnote++;
            if (note.Type.Equals("Note")) totalexscore += 1;
            if (note.Type.Equals("Trill")) totalexscore += 5;
            if (note.Type.Equals("Tenuto")) totalexscore += 4;
            if (note.Type.Equals("Glissando")) totalexscore += 0.5;
        }

        // localScale is set outright from bounds measured at the current scale, so the bar spans
        // the view width only if it starts at scale 1.
        Vector3 size = Object_Judge_Bar.GetComponent<Renderer>().bounds.size;

        float judge_scale = Screen.width / (float)Screen.height * GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize / (size[0] / 2);
        Object_Judge_Bar.transform.localScale = new Vector3(judge_scale, judge_scale);
        // The center goes half the scaled height above -orthographicSize, so a centered sprite
        // rests its lower edge there.
        bar_y_offset = -GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize + size[1] * judge_scale / 2;
        Object_Judge_Bar.transform.position = new Vector3(0, (float) bar_y_offset);
        Object_Judge_Bar.GetComponent<SpriteRenderer>().enabled = true;

        // Update adds this half height back, so starting from y 0 the threshold equals the seconds
        // elapsed.
        transform.position += new Vector3(0, -size[1] * judge_scale / 2);

        if (mode.Equals("MUSIC")) {
            GameObject.Find("generic_background").GetComponent<SpriteRenderer>().enabled = true;

            // The loop spins on the calling thread until the request is done, logging progress,
            // before the clip plays once on Speaker.
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(file_dir, AudioType.OGGVORBIS))
            {
                AsyncOperation req = www.SendWebRequest();
                while (!req.isDone)
                {
                    Debug.Log(req.progress);
                }

                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                GameObject.Find("Speaker").GetComponent<AudioSource>().PlayOneShot(clip);
            }
        }

        // Only MUSIC shows generic_background; MOVIE plays the chart's video on Background Image
        // instead.
        if (mode.Equals("MOVIE")) {
            VideoPlayer video = GameObject.Find("Background Image").GetComponent<VideoPlayer>();
            video.targetCameraAlpha = 0.3f;
            video.url = file_dir;
            video.Play();
        }

    }

    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;
        RenderChart();
    }

    // Update is called once per frame
    void Update()
    {

        // At speed 60 this object rises 60 units per second of chart time.
        transform.position += new Vector3(0, Time.deltaTime * (float) speed);

        int combo = 0;
        double exscore = 0;
        int score;

        // Recounted from zero each frame: every note past the threshold counts, with no input
        // checked.
        foreach (Note note in Notes)
        {
            double note_start = 0;
            // Tenuto and Trill count once their end passes, other types at their start.
            if (note.Type.Equals("Tenuto") || note.Type.Equals("Trill"))
                note_start = note.Timing2;
            else
                note_start = note.Timing;
            
            // E.g. y 59 plus half bar height 1 at speed 60 gives a 1 s threshold.
            if ((note_start + offset) < (transform.position.y + Object_Judge_Bar.GetComponent<Renderer>().bounds.size[1] / 2) / (float) speed)
            {
                combo++;
                if (note.Type.Equals("Note")) exscore += 1;
                if (note.Type.Equals("Trill")) exscore += 5;
                if (note.Type.Equals("Tenuto")) exscore += 4;
                if (note.Type.Equals("Glissando")) exscore += 0.5;
            }
            
        }
        
        // With no notes totalexscore is 0 and the score stays 0.
        score = totalexscore > 0 ? (int)(exscore / totalexscore * 1000000) : 0;

        GameObject.Find("combo").GetComponent<TextMeshProUGUI>().text = combo.ToString();
        GameObject.Find("score").GetComponent<TextMeshProUGUI>().text = score.ToString();

        // Escape returns to MainMenu at any time.
        if (Input.GetKey(KeyCode.Escape)) SceneManager.LoadScene("MainMenu");
    }
}

public class Note
{
    /// <summary>
    /// Note, Tenuto, Trill or Glissando; null until RenderChart sets it.
    /// </summary>
    public string Type { get; set; }
    public double Timing { get; set; }
    public int X_pos { get; set; }
    public bool Hand { get; set; }
    public int Width { get; set; }
    /// <summary>
    /// End time in seconds for long types, 0 for Note.
    /// </summary>
    public double Timing2 { get; set; }
    public int X_pos2 { get; set; }

    public Note()
    {
        Timing = 0;
        X_pos = 0;
        Hand = false;
        Width = 3;
        Timing2 = 0;
        X_pos2 = 0;
    }

    /// <summary>
    /// Copying each property gives an independent copy, since all are value types or an immutable
    /// string.
    /// </summary>
    public Note Clone()
    {
        Note newNote = new Note();
        newNote.Type = this.Type;
        newNote.Timing = this.Timing;
        newNote.X_pos = this.X_pos;
        newNote.Hand = this.Hand;
        newNote.Width = this.Width;
        newNote.Timing2 = this.Timing2;
        newNote.X_pos2 = this.X_pos2;
        return newNote;
    }
}

public class Bar
{
}
