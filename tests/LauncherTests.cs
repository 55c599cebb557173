/*
 * Runs the launcher end to end against a local HTTP server. Each test gets a fresh temporary
 * working directory and captured console output, and fills files with the bytes to serve for each
 * URL path. It then builds the scene through Program.Scene and runs the player loop until its
 * predicate returns false. Results are read from the UI objects, the console text, files on disk
 * and the saved player data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
public class LauncherTests
{
    /// <summary>
    /// When run, this shell script creates a file named after itself plus ".ran", so a test can
    /// tell which scripts were executed.
    /// </summary>
    static byte[] Script = "#!/bin/sh\ntouch \"$0.ran\"\n"u8.ToArray();
    Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    StringWriter output = new StringWriter();
    string url;

    public LauncherTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Console.SetOut(output);
        // Binding to port 0 picks a free port, which is released again so HttpListener can take
        // it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                // Each request is answered with the bytes stored under its path, so a test must
                // fill files before the launcher asks for them.
                context.Response.Close(files[context.Request.Url.AbsolutePath], false);
            }
        });
    }

    Launcher Start(Func<Launcher, bool> running)
    {
        // The version file is served at /v and the archive at /zip, and the temp folder is
        // relative to the test's working directory.
        Launcher launcher = Program.Scene(new[] { "Version_Url=" + url + "v", "Download_Url=" + url + "zip", "Temp_Path=temp", "Web_Site=w",
            "News_1=n1", "News_2=n2", "Social_1=s1", "Social_2=s2", "Social_3=s3" });
        DateTime end = DateTime.Now.AddSeconds(10);
        // The loop also ends after ten seconds, so a predicate that never turns false cannot hang
        // a test.
        Application.Run(() => running(launcher) && DateTime.Now < end);
        return launcher;
    }

    static byte[] Zip(params (string Name, byte[] Data)[] entries)
    {
        MemoryStream stream = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach ((string name, byte[] data) in entries)
            {
                ZipArchiveEntry entry = zip.CreateEntry(name);
                // 0x1ED is octal 755, and Unix permission bits sit in the high 16 bits, so
                // extracted scripts are executable.
                entry.ExternalAttributes = 0x1ED << 16;
                using Stream file = entry.Open();
                file.Write(data);
            }
        }
        return stream.ToArray();
    }

    static string Saved()
    {
        PlayerData saved = SaveSystem.LoadPlayer();
        // The three values are joined with spaces, so "0.0.1 False " means version 0.0.1,
        // New_Launcher false and an empty or null Initial_Path.
        return saved.Version_Launcher + " " + saved.New_Launcher + " " + saved.Initial_Path;
    }

    [Fact]
    public void CurrentVersionShowsPlayButton()
    {
        // The trailing newline must still count as the current version, and the temp folder made
        // next must be gone after the run.
        files["/v"] = "0.0.1\n"u8.ToArray();
        Directory.CreateDirectory("temp/left");
        Launcher launcher = Start(l => !l.Button_Games.activeSelf);
        Assert.True(launcher.Button_Games.activeSelf && !launcher.New_Version.activeSelf);
        Assert.Equal("Current Version", launcher.Kb.text);
        Assert.False(Directory.Exists("temp"));
        Assert.Equal("0.0.1 False ", Saved());
    }

    [Fact]
    public void NewerVersionShowsDownloadPanel()
    {
        files["/v"] = "0.0.2"u8.ToArray();
        Launcher launcher = Start(l => l.Kb.text != "Download Patch : 0 %");
        Assert.True(launcher.New_Version.activeSelf && !launcher.Button_Games.activeSelf);
        Assert.Equal("Download Patch : 0 %", launcher.Kb.text);
        Assert.Equal("0.0.1 False ", Saved());
    }

    [Fact]
    public void LinksOpenTheirOwnUrls()
    {
        Start(l =>
        {
            l.WebSite();
            l.News1();
            l.News2();
            l.Facebook();
            l.Discord();
            l.Youtube();
            // Returning false ends the run after the first frame, by which point the six link
            // methods have printed their URLs in this order.
            return false;
        });
        Assert.Contains("Open w\nOpen n1\nOpen n2\nOpen s1\nOpen s2\nOpen s3\n", output.ToString());
    }

    [Fact]
    public void UpdateDownloadsThenInstallsAtNextStart()
    {
        files["/v"] = "0.0.2"u8.ToArray();
        files["/zip"] = Zip(("RizzMaker-Test/RMLauncher.bat", Script), ("RizzMaker-Test/UnityDll.zip", Zip(("dll", Script))),
            ("RizzMaker-Test/RizzMakerProgram_Data/sharedassets0.assets.resS.zip", Zip(("res", Script))), ("RizzMaker-Test/a/b/c", Script));
        // DeleteFiles.bat is placed in the working directory beforehand, and the test later waits
        // for its .ran marker.
        ZipFile.ExtractToDirectory(new MemoryStream(Zip(("DeleteFiles.bat", Script))), ".");
        Launcher launcher = Start(l =>
        {
            // StartDownload is called only while the download panel shows and Loading is hidden.
            if (l.New_Version.activeSelf && !l.Loading.gameObject.activeSelf)
            {
                l.StartDownload();
            }
            return true;
        });
        Assert.Equal(100, launcher.Progress_Bar.value);
        Assert.True(File.Exists("temp/RizzMaker-Test/dll") && File.Exists("temp/RizzMaker-Test/RizzMakerProgram_Data/res"));
        Assert.Equal(new[] { "temp/RizzMaker-Test.zip" }, Directory.GetFiles("temp", "*.zip", SearchOption.AllDirectories));
        Assert.Equal("0.0.2 True " + Directory.GetCurrentDirectory(), Saved());
        Assert.True(SpinWait.SpinUntil(() => File.Exists("DeleteFiles.bat.ran"), 5000));

        // The second run installs from temp: files land in the working directory, New_Launcher
        // turns false and RMLauncher.bat runs.
        Start(l => true);
        Assert.True(File.Exists("dll") && File.Exists("RizzMakerProgram_Data/res") && File.Exists("a/b/c"));
        Assert.Equal("0.0.2 False " + Directory.GetCurrentDirectory(), Saved());
        Assert.True(SpinWait.SpinUntil(() => File.Exists("RMLauncher.bat.ran"), 5000));

        // The third run shows the play button, and temp must be gone by the time it ends.
        launcher = Start(l => !l.Button_Games.activeSelf);
        Assert.True(launcher.Button_Games.activeSelf);
        Assert.False(Directory.Exists("temp"));
    }
}
