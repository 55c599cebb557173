/*
 * Runs a launcher that compares a version string from Version_Url with the one saved by Player and
 * shows either an update panel or the games button. Player.Start calls AfterStart only after the
 * save file exists. StartDownload downloads an archive into Temp_Path and extracts it and its two
 * inner archives. It then saves New_Launcher as true with the new version and the working
 * directory, starts a batch file and quits. On the next start, ControlVersion sees that flag,
 * copies the staged files into Initial_Path, clears the flag, starts another batch file and quits.
 * A normal start deletes the staging folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class Launcher : MonoBehaviour
{
    [Header("EXTRA")]
    [SerializeField] private Player _player;
    public GameObject Target;

    /// <summary>
    /// Set by CheckVersion from the trimmed response body; DownloadAndUpdate copies it into the
    /// player as the new version.
    /// </summary>
    private string Latest_Version;
    public Slider Progress_Bar;
    public Text Kb;
    public GameObject New_Version;

    public Transform Loading;
    /// <summary>
    /// True only after CheckVersion finds a differing version; Update uses it for the label text
    /// and the spinner.
    /// </summary>
    private bool Start_Loading;

    public Text Launcher_Version;
    public GameObject Button_Games;

    [Header("Launcher")]
    public string Version_Url = "URL_DEL_FILE_VERSIONE";
    public string Download_Url = "URL_DEI_FILE_PROGRAMMA";
    /// <summary>
    /// Staging folder: archives are extracted here, and ControlVersion copies its program subfolder
    /// into Initial_Path.
    /// </summary>
    public string Temp_Path = "URL_DEL_TEMP_FILES";

    [Header("Extra Link")]
    public string Web_Site;
    public string News_1;
    public string News_2;
    public string Social_1;
    public string Social_2;
    public string Social_3;

    // Start is called before the first frame update
    void Start()
    {
        Screen.SetResolution(1920, 1080, false);

        // The version check does not start here; Player calls AfterStart once the save file is
        // ready.
        _player = Target.GetComponent<Player>();


    }
    public void AfterStart()
    {
        StartCoroutine(ControlVersion());
    }
    // Update is called once per frame
    void Update()
    {
        if (Start_Loading)
        {
            // The bar holds 0–100 from DownloadAndUpdate, e.g. downloadProgress 0.42 shows "42 %".
            Kb.text = "Download Patch : " + Progress_Bar.value.ToString() + " %";
        }
        else
        {
            Kb.text = "Current Version";
        }

        if (Start_Loading)
        {
            // Turns the spinner one degree clockwise per frame, so its speed follows the frame
            // rate.
            Loading.transform.rotation *= Quaternion.Euler(0, 0, -1);
        }

        // Refreshed every frame, so the label picks up the version after LoadPlayer or
        // DownloadAndUpdate changes it.
        Launcher_Version.text = _player.Version_Launcher;
    }

    IEnumerator ControlVersion()
    {
        yield return new WaitForSeconds(0.1f);

        // Replaces the player's fields with the saved values, so New_Launcher reflects what the
        // previous run stored before quitting.
        _player.LoadPlayer();
        // True means the previous run downloaded and extracted an update; this run installs it
        // from the staging folder.
        if (_player.New_Launcher == true)
        {
            if (!Directory.Exists(_player.Initial_Path))
            {
                Directory.CreateDirectory(_player.Initial_Path);
            }

            //DATALL FILE
            foreach (string path in Directory.GetFiles(Temp_Path + "/RizzMaker-Test"))
            {
                // Top-level files are copied by name into Initial_Path, overwriting existing ones.
                string fileName = Path.GetFileName(path);
                string filePath = Path.Combine(_player.Initial_Path, fileName);

                File.Copy(path, filePath, true);
            }

            //DIR
            foreach (string path in Directory.GetDirectories(Temp_Path + "/RizzMaker-Test", "*", SearchOption.AllDirectories))
            {
                // Rebuilds the folder tree under Initial_Path by swapping the staging prefix in
                // each path string.
                Directory.CreateDirectory(path.Replace(Temp_Path + "/RizzMaker-Test", _player.Initial_Path));
            }
            //FILE
            foreach (string file in Directory.GetFiles(Temp_Path + "/RizzMaker-Test", "*.*", SearchOption.AllDirectories))
            {
                // Copies files at every depth with overwrite on, so older files in Initial_Path
                // are replaced.
                File.Copy(file, file.Replace(Temp_Path + "/RizzMaker-Test", _player.Initial_Path), true);
            }

            // The flag is cleared and saved before the batch runs, so the next start takes the
            // normal branch.
            _player.New_Launcher = false;
            _player.SavePlayer();
            Process.Start(Path.Combine(_player.Initial_Path, "RMLauncher.bat"));
            Application.Quit();
        }
        else
        {
            // A normal start clears the leftover staging, so a later extraction starts from an
            // empty folder.
            if (Directory.Exists(Temp_Path))
            {
                Directory.Delete(Temp_Path, true);
            }
            StartCoroutine(CheckVersion());
        }
    }
    IEnumerator CheckVersion()
    {
        using UnityWebRequest versionRequest = UnityWebRequest.Get(Version_Url);
        yield return versionRequest.SendWebRequest();


        // The body is read even on failure, but it only counts when error is null.
        Latest_Version = versionRequest.downloadHandler.text.Trim();
        // E.g. saved "0.0.1" and server "0.0.2" shows the update panel; equal strings or a failed
        // request show the games button.
        if (versionRequest.error == null && Latest_Version != _player.Version_Launcher)
        {
            New_Version.SetActive(true);
            Start_Loading = true;

        }
        else
        {
            Start_Loading = false;
            Button_Games.SetActive(true);

        }


    }

    /// <summary>
    /// Needs CheckVersion to have filled Latest_Version first, since that value is saved as the new
    /// version.
    /// </summary>
    public void StartDownload()
    {
        Loading.gameObject.SetActive(true);
        StartCoroutine(DownloadAndUpdate());
    }

    IEnumerator DownloadAndUpdate()
    {
        // These changes are kept in memory only; on a download error, LoadPlayer below restores
        // the saved values.
        _player.Initial_Path = Directory.GetCurrentDirectory();
        _player.New_Launcher = true;
        _player.Version_Launcher = Latest_Version;

        Directory.CreateDirectory(Temp_Path);
        using UnityWebRequest download = UnityWebRequest.Get(Download_Url);
        string savePath = Path.Combine(Temp_Path, "RizzMaker-Test.zip");
        // Streams the body straight to savePath instead of holding it in memory.
        download.downloadHandler = new DownloadHandlerFile(savePath);
        UnityWebRequestAsyncOperation operation = download.SendWebRequest();
        while (!operation.isDone)
        {
            // Updated once per frame while the request runs; the line after the loop records the
            // final value.
            Progress_Bar.value = download.downloadProgress * 100;
            yield return null;
        }
        Progress_Bar.value = download.downloadProgress * 100;
        if (download.error != null)
        {
            Loading.gameObject.SetActive(false);
            _player.LoadPlayer();
            yield break;
        }
        // ZipFile.ExtractToDirectory without an overwrite flag fails on existing files. The outer
        // archive must produce the program folder, and each inner archive is then extracted in
        // place and deleted.
        ZipFile.ExtractToDirectory(Temp_Path + "/RizzMaker-Test.zip", Temp_Path);

        string programPath = Temp_Path + "/RizzMaker-Test";
        string dataPath = Temp_Path + "/RizzMaker-Test/RizzMakerProgram_Data";
        ZipFile.ExtractToDirectory(programPath + "/UnityDll.zip", programPath);
        File.Delete(programPath + "/UnityDll.zip");
        ZipFile.ExtractToDirectory(dataPath + "/sharedassets0.assets.resS.zip", dataPath);
        File.Delete(dataPath + "/sharedassets0.assets.resS.zip");

        // Persists the new version, New_Launcher true and Initial_Path, so the next launch takes
        // the install branch in ControlVersion.
        _player.SavePlayer();
        yield return new WaitForSeconds(0.1f);
        // The batch file in the original working directory runs after this process quits.
        Process.Start(_player.Initial_Path + "/DeleteFiles.bat");
        Application.Quit();

    }

    /// <summary>
    /// Each link method opens one configured address with the system's default handler.
    /// </summary>
    public void WebSite()
    {
        Application.OpenURL(Web_Site);
    }
    public void News1()
    {
        Application.OpenURL(News_1);
    }
    public void News2()
    {
        Application.OpenURL(News_2);
    }
    /// <summary>
    /// Opens Social_1; likewise Discord opens Social_2 and Youtube opens Social_3.
    /// </summary>
    public void Facebook()
    {
        Application.OpenURL(Social_1);
    }
    public void Discord()
    {
        Application.OpenURL(Social_2);
    }
    public void Youtube()
    {
        Application.OpenURL(Social_3);
    }
}
