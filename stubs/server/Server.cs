// Stand-in for the game's web server: answers the pages that LoadingController calls, keeping players and teams in
// memory while it runs. Listens on 127.0.0.1 (port: first argument, 8018 if none).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class Server : IDisposable
{
    public class Player
    {
        public string team = "", goals, sr_goals;
        public int score, balls, start_balls;
        public DateTime changed = DateTime.UtcNow;
    }

    public Dictionary<string, Player> players = new Dictionary<string, Player>();
    public Dictionary<string, int> teams = new Dictionary<string, int>();
    HttpListener listener = new HttpListener();

    public static void Main(string[] args)
    {
        using (new Server(args.Length > 0 ? int.Parse(args[0]) : 8018))
        {
            Console.WriteLine("server listening on 127.0.0.1");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public Server(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try { Answer(listener.GetContext()); }
                catch (Exception) { }
            }
        }) { IsBackground = true }.Start();
    }

    void Answer(HttpListenerContext context)
    {
        var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
        string reply;
        lock (players) reply = Page(context.Request.Url.Segments.Last(), form);
        var bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    string Page(string page, System.Collections.Specialized.NameValueCollection form)
    {
        var id = form["id_game"] ?? "";
        players.TryGetValue(id, out var p);
        switch (page)
        {
            case "user_au.php":
                bool isNew = p == null;
                if (isNew)
                {
                    int start = int.Parse(form["start_balls"]);
                    players[id] = p = new Player { balls = start, start_balls = start };
                }
                return Json(new { team = p.team, score = p.score, balls = p.balls, is_new = isNew, lost = Lost(p) });
            case "set_team.php":
                if (p == null) return "null";
                p.team = form["team"];
                if (!teams.ContainsKey(p.team)) teams[p.team] = 0;
                return "ok";
            case "set_balls.php":
                if (p == null) return "null";
                int lost = Lost(p);
                int balls = form["balls_dec"] != null ? Math.Max(0, p.balls - 1) : Math.Min(p.start_balls, p.balls + 1);
                if (balls != p.balls) p.changed = DateTime.UtcNow;
                p.balls = balls;
                return Json(new { balls = p.balls, lost = lost });
            case "set_score.php":
                if (p == null) return "null";
                p.score = Math.Max(p.score, int.Parse(form["score"]));
                p.goals = form["goals"];
                p.sr_goals = form["sr_goals"];
                teams.TryGetValue(form["team"], out var goals);
                teams[form["team"]] = goals + int.Parse(form["score_add"]);
                return "ok";
            case "teams_parse.php":
                return Json(teams.OrderByDescending(t => t.Value).Select(t => new { name = t.Key, score = t.Value }));
            default:
                return "ok";
        }
    }

    // Whole seconds since the player's tries last changed.
    static int Lost(Player p)
    {
        return (int)(DateTime.UtcNow - p.changed).TotalSeconds;
    }

    static string Json(object value)
    {
        return JsonSerializer.Serialize(value);
    }

    public void Dispose()
    {
        listener.Close();
    }
}
