/*
 * When the scene starts, opens a load dialog limited to .nv chart files; a chosen file's path goes
 * to the static path field and the Player scene loads, otherwise the application quits.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleFileBrowser;

public class ListDirectory : MonoBehaviour
{
    /// <summary>
    /// Static, so LoadChart.Awake in the Player scene can read it after the scene change.
    /// </summary>
    public static string path;
    void Start()
    {
        Cursor.visible = true;
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Chart Files", ".nv"));
        FileBrowser.SetDefaultFilter(".nv");
        FileBrowser.AddQuickLink("dataPath", Application.dataPath);
        StartCoroutine(ShowLoadDialogCoroutine());
    }

    IEnumerator ShowLoadDialogCoroutine()
    {
        yield return FileBrowser.WaitForLoadDialog(false, null, "Load File", "Load");
        Debug.Log(FileBrowser.Success + " " + FileBrowser.Result);

        if (FileBrowser.Success)
        {
            path = FileBrowser.Result;
            SceneManager.LoadScene("Player");
        }
        else
            Application.Quit();
    }
}
