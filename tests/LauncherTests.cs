using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
public class LauncherTests
{
    Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    StringWriter output = new StringWriter();
    string url;

    public LauncherTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Console.SetOut(output);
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
                context.Response.Close(files[context.Request.Url.AbsolutePath], false);
            }
        });
    }

    Launcher Start(Func<Launcher, bool> running)
    {
        Launcher launcher = Program.Scene(new[] { "Version_Url=" + url + "v", "Download_Url=" + url + "zip", "Temp_Path=temp", "Web_Site=w",
            "News_1=n1", "News_2=n2", "Social_1=s1", "Social_2=s2", "Social_3=s3" });
        DateTime end = DateTime.Now.AddSeconds(10);
        Application.Run(() => running(launcher) && DateTime.Now < end);
        return launcher;
    }

    static string Saved()
    {
        PlayerData saved = SaveSystem.LoadPlayer();
        return saved.Version_Launcher + " " + saved.New_Launcher + " " + saved.Initial_Path;
    }

    [Fact]
    public void CurrentVersionShowsPlayButton()
    {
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
            return false;
        });
        Assert.Contains("Open w\nOpen n1\nOpen n2\nOpen s1\nOpen s2\nOpen s3\n", output.ToString());
    }
}
