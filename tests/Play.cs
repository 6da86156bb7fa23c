using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new run of the example's scene, as the README's start makes it, against its own server stand-in on 127.0.0.1.
public class Play : IDisposable
{
    public Server server;
    public readonly int port;
    public readonly string id = "device-" + Guid.NewGuid().ToString("N");
    StringWriter output = new StringWriter();

    public Play(string adsFill = null, string playGamesPlayer = null, bool serverUp = true)
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        if (serverUp) server = new Server(port);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port + "/");
        Environment.SetEnvironmentVariable("DEVICE_ID", id);
        Environment.SetEnvironmentVariable("ADS_FILL", adsFill);
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", playGamesPlayer);
        GameController.NewGame = true;
        Engine.Out = output;
        Engine.Start(Program.Build);
    }

    // Types the commands and gives back the view after them.
    public string Do(params string[] commands)
    {
        foreach (var c in commands) Program.Command(c);
        return Program.View();
    }

    // The output lines since the last call.
    public string Said()
    {
        var said = output.ToString();
        output.GetStringBuilder().Clear();
        return said;
    }

    public Server.Player Player
    {
        get { return server.players[id]; }
    }

    // A guest with a chosen team, ready for a round.
    public string Guest(string team = "Brazil")
    {
        return Do("click Guest", "click " + team, "wait 1.1");
    }

    // Taps like a player aiming at the next gap until the score reaches the given one.
    public void FlyTo(int score)
    {
        var bird = GameObject.Find("Bird");
        for (int frame = 0; frame < 1200 && GameController.Scores < score && !GameController.GameOver; frame++)
        {
            var next = UnityEngine.Object.FindObjectsOfType<Pipe>().Where(p => p.transform.position.x > -0.65f).OrderBy(p => p.transform.position.x).FirstOrDefault();
            float target = next == null ? 0 : next.transform.position.y;
            var below = bird.transform.position.y < target - 0.1f && bird.GetComponent<Rigidbody2D>().velocity.y <= 0;
            Program.Command(below || !GameController.RoundStarted ? "tap" : "wait 0");
        }
        Assert.Equal(score, GameController.Scores);
    }

    // Lets the bird fall to the ground and the score screen's clip end.
    public string Die()
    {
        var view = Do("wait 3");
        Assert.True(GameController.GameOver);
        return view;
    }

    public void Dispose()
    {
        server?.Dispose();
    }
}
