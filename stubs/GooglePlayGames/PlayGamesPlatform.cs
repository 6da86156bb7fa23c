// Stand-in for the Google Play Games plug-in: signs in the player named by PLAY_GAMES_PLAYER (fails when unset),
// keeps each player's best score per leaderboard in memory and writes a leaderboard out, best first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; }

        public bool authenticated
        {
            get { return id != null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            id = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER");
            if (id == "") id = null;
            callback(authenticated);
        }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        PlayGamesLocalUser user = new PlayGamesLocalUser();
        Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

        public static PlayGamesPlatform Instance
        {
            // Null until Activate sets Social.Active, and again after Engine.Start resets it; the
            // plug-in's getter makes the instance itself.
            get { return Social.Active as PlayGamesPlatform; }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public static void Activate()
        {
            if (Instance == null) Social.Active = new PlayGamesPlatform();
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
                boards[board].TryGetValue(user.id, out var best);
                boards[board][user.id] = Math.Max(best, score);
            }
            // The callback runs before ReportScore returns; the plug-in answers only after the
            // server replies.
            callback(user.authenticated);
        }

        public void ShowLeaderboardUI(string board)
        {
            boards.TryGetValue(board, out var scores);
            var rows = (scores ?? new Dictionary<string, long>()).OrderByDescending(s => s.Value).Select(s => s.Key + " " + s.Value);
            Engine.Write("leaderboard", board + ": " + string.Join(", ", rows));
        }
    }
}
