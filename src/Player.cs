/*
 * Holds the three persisted launcher fields and makes sure the save file exists before the
 * Launcher starts its checks. The first run stores version "0.0.1" with the flag off. Both Start
 * branches then hand control to Launcher.AfterStart, and saving and loading go through SaveSystem.
 */
using System.IO;
using UnityEngine;
public class Player : MonoBehaviour
{
    [SerializeField] private Launcher _launcher;
    public GameObject Target;

    public string Version_Launcher;
    public bool New_Launcher;
    public string Initial_Path;

    // Start is called before the first frame update
    void Start()
    {
        _launcher = Target.GetComponent<Launcher>();
        string saveFolder = "C:/Users/Public/RizzMaker";
        if (!File.Exists(saveFolder + "/player.rzz"))
        {
            Directory.CreateDirectory(saveFolder);
            Version_Launcher = "0.0.1";
            New_Launcher = false;
            SavePlayer();
            _launcher.AfterStart();

        }
        else
        {
            _launcher.AfterStart();

        }


    }
    public void SavePlayer()
    {
        SaveSystem.SavePlayer(this);
    }

    public void LoadPlayer()
    {
        // SaveSystem returns null when the file is absent; Start writes it before AfterStart, so
        // later loads find it.
        PlayerData data = SaveSystem.LoadPlayer();

        Version_Launcher = data.Version_Launcher;
        New_Launcher = data.New_Launcher;
        Initial_Path = data.Initial_Path;
    }
}
