/*
 * Builds a launcher scene from command-line settings and drives it from the console. Scene creates
 * the Launcher object and its UI pieces, and copies name=value settings into Launcher fields. Main
 * runs the player loop and, whenever a typed line names a Launcher method, invokes that method.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
public class Program
{
    public static Launcher Scene(string[] settings)
    {
        GameObject target = new GameObject("Launcher");
        Launcher launcher = target.AddComponent<Launcher>();
        launcher.Target = target;
        target.AddComponent<Player>().Target = target;
        launcher.Progress_Bar = new GameObject("Progress_Bar").AddComponent<Slider>();
        launcher.Kb = new GameObject("Kb").AddComponent<Text>();
        launcher.Launcher_Version = new GameObject("Launcher_Version").AddComponent<Text>();
        launcher.New_Version = new GameObject("New_Version");
        launcher.Button_Games = new GameObject("Button_Games");
        launcher.Loading = new GameObject("Loading").AddComponent<Transform>();
        launcher.New_Version.SetActive(false);
        launcher.Button_Games.SetActive(false);
        launcher.Loading.gameObject.SetActive(false);
        foreach (string setting in settings)
        {
            // The split is at the first '=' only, so later ones stay in the value: "Web_Site=a=b"
            // sets Web_Site to "a=b".
            string[] pair = setting.Split('=', 2);
            // A name that matches no Launcher field is skipped by the null check, and a matched
            // field must accept a string or SetValue throws.
            typeof(Launcher).GetField(pair[0])?.SetValue(launcher, pair[1]);
        }
        return launcher;
    }

    static void Main(string[] args)
    {
        Launcher launcher = Scene(args);
        Task<string> line = Task.Run(Console.ReadLine);
        Application.Run(() =>
        {
            if (line.IsCompleted && line.Result != null)
            {
                // The whole trimmed line must name a public parameterless method, such as
                // "StartDownload"; an unknown name is ignored. A new read starts only after a
                // non-null line, so once input ends nothing further is invoked.
                typeof(Launcher).GetMethod(line.Result.Trim(), Type.EmptyTypes)?.Invoke(launcher, null);
                line = Task.Run(Console.ReadLine);
            }
            return true;
        });
    }
}
