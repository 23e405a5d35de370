using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Configs;
using Managers;
using Player;
using Xunit;

/// <summary>
/// The hot update of the tables against a static file server on 127.0.0.2:8080 (GameConfig.RES_SERVER with
/// SPLENDOR_SERVER_HOST); on that host no game server answers on 8000, so the boots stay offline whatever runs on 127.0.0.1.
/// </summary>
public class HotUpdateTests
{
    private static readonly string Shipped = Path.Combine(StartScene.RepositoryRoot(), "StreamingAssets");

    [Fact]
    public void ChangedTableIsDownloadedAndUsedAndAnUnchangedOneLeftAlone()
    {
        string us = Served(true);
        File.WriteAllText(Path.Combine(us, "hotUpdate/Jsons/NobleConfig.json"), "[]");
        File.Copy(Path.Combine(Shipped, "JsonMd5s/NobleConfig.json.md5"), Path.Combine(us, "hotUpdate/JsonMd5s/NobleConfig.json.md5"));

        string data = BootAgainst(us);

        Assert.Empty(Game.Errors);
        Assert.NotNull(Game.Find("UIRoot/SplendorMainMenu(Clone)"));
        // The table reload stands for JsonHotupdateManager's finish, so the base managers (the code load
        // among them) end before the first extra manager starts.
        int loaded = Game.Log.FindIndex(l => l.Contains("HotUpdateManager Initialize took"));
        Assert.True(loaded >= 0 && loaded < Game.Log.FindIndex(l => l.Contains("GlobalEventManager PreInitialize")));
        Assert.Equal("Robot Bagel", RobotConfig.findById(1).name);
        Assert.Equal("changed", File.ReadAllText(Path.Combine(data, "JsonMd5s/RobotConfig.json.md5")));
        Assert.False(File.Exists(Path.Combine(data, "Jsons/NobleConfig.json")));
        Assert.NotEmpty(NobleConfig.findAll(new Dictionary<string, object>()));
    }

    [Fact]
    public void WithoutServerStatusTheShippedTablesStayInUse()
    {
        string data = BootAgainst(Served(false));

        Assert.Empty(Game.Errors);
        Assert.NotNull(Game.Find("UIRoot/SplendorMainMenu(Clone)"));
        Assert.NotEqual("Robot Bagel", RobotConfig.findById(1).name);
        Assert.False(Directory.Exists(Path.Combine(data, "Jsons")));
    }

    /// <summary>A resource folder whose RobotConfig names robot 1 "Robot Bagel"; with or without serverStatus.txt.</summary>
    private static string Served(bool up)
    {
        string us = Path.Combine(Path.GetTempPath(), "splendor-tests-res", Guid.NewGuid().ToString("N"), "splendor/us");
        Directory.CreateDirectory(Path.Combine(us, "hotUpdate/Jsons"));
        Directory.CreateDirectory(Path.Combine(us, "hotUpdate/JsonMd5s"));
        if (up)
        {
            File.WriteAllText(Path.Combine(us, "serverStatus.txt"), "ok");
        }
        File.WriteAllText(Path.Combine(us, "hotUpdate/Jsons/RobotConfig.json"), "[{\"id\": 1, \"name\": \"Robot Bagel\", \"avatar\": \"Avatar_1\"}]");
        File.WriteAllText(Path.Combine(us, "hotUpdate/JsonMd5s/RobotConfig.json.md5"), "changed");
        return us;
    }

    /// <summary>Boots with net and hot update while the folder above us is served, and lets the update run.</summary>
    private static string BootAgainst(string us)
    {
        string root = Path.GetFullPath(Path.Combine(us, "../.."));
        string host = Environment.GetEnvironmentVariable("SPLENDOR_SERVER_HOST");
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.2:8080/");
        try
        {
            listener.Start();
        }
        catch (HttpListenerException e)
        {
            throw new InvalidOperationException("the test's file server needs 127.0.0.2:8080, which is taken: " + e.Message);
        }
        Task.Run(() => Serve(listener, root));
        try
        {
            Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", "127.0.0.2");
            string data = Game.Boot(options: new StartOptions { Net = true, HotUpdate = true });
            Game.Do("wait 3");
            return data;
        }
        finally
        {
            Environment.SetEnvironmentVariable("SPLENDOR_SERVER_HOST", host);
            listener.Close();
            Directory.Delete(root, true);
            // NetManager.OnDestroy cannot stop the reader thread (Thread.Abort throws on .NET), so its
            // reconnect loop is ended here.
            NetUtil.gameOn = false;
        }
    }

    private static void Serve(HttpListener listener, string root)
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string path = Path.Combine(root, context.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }
}
