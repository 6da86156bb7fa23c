/*
 * xUnit tests that load the game scene through a Play harness and check score and medal display,
 * pipe choice, session averages, tries restored at login, ad and rating cadence, the no-ad dialog
 * and the leaderboard. Each test disposes its Play at the end of a using, sends input as Do
 * strings, and checks the returned scene text, Said output or player fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on, in the example's scene.
public class RuleTests
{
    /// <summary>
    /// Looked up on every call, so it always finds the score screen of the Play that is currently
    /// open.
    /// </summary>
    static ScoreScreenMenu Menu()
    {
        return GameObject.Find("ScoreScreen").GetComponent<ScoreScreenMenu>();
    }

    [Fact]
    public void ScoreDigitsAreThousandsHundredsTensUnits()
    {
        using var play = new Play();
        Menu().SetScores(1234);
        // 1234 is split into one digit per place, so 1 goes to thousands and 4 goes to units.
        Assert.Contains("CurrentScore\n    Thousands sprite 1\n    Hundreds sprite 2\n    Tens sprite 3\n    Units sprite 4\n", Program.View());
    }

    /// <summary>
    /// These pairs bracket the medal cutoffs: 0 shows no sprite (null through ?.), 5 gives bronze,
    /// 6 to 10 give silver and 11 gives gold.
    /// </summary>
    [Theory]
    [InlineData(0, null)]
    [InlineData(5, "bronze")]
    [InlineData(6, "silver")]
    [InlineData(10, "silver")]
    [InlineData(11, "gold")]
    public void MedalFollowsTheScore(int score, string medal)
    {
        using var play = new Play();
        Menu().SetScores(score);
        Assert.Equal(medal, Menu().Medal.sprite?.name);
    }

    /// <summary>
    /// The pairs bracket each prefab boundary: 10/11, 20/21 and 50/51.
    /// </summary>
    [Theory]
    [InlineData(10, "Pipe1")]
    [InlineData(11, "Pipe2")]
    [InlineData(21, "Pipe3")]
    [InlineData(50, "Pipe3")]
    [InlineData(51, "Pipe4")]
    public void PipePrefabFollowsTheScore(int score, string prefab)
    {
        using var play = new Play();
        play.Guest();
        play.Do("tap");
        // The score is set after the first tap, and the later taps and waits give pipes time to
        // spawn with that score.
        GameController.Scores = score;
        Assert.Contains(prefab + "(Clone)", play.Do("wait 0.5", "tap", "wait 0.5", "tap", "wait 0.6"));
    }

    [Fact]
    public void SessionAverageCountsEveryRound()
    {
        using var play = new Play();
        play.Guest("France");
        var gc = GameObject.Find("_GameController").GetComponent<GameController>();
        // Running totals 0, 3 and 8 over 1, 2 and 3 rounds give averages 0, 1.5 and 2.6666667.
        foreach (var (score, average) in new[] { (0, "0"), (3, "1.5"), (5, "2.6666667") })
        {
            GameController.Scores = score;
            gc.EndGame();
            // The zero wait lets a frame run so the round's end is recorded before it is read.
            play.Do("wait 0");
            Assert.Equal(average, play.Player.sr_goals);
        }
        Assert.Equal(("8", 5, 8), (play.Player.goals, play.Player.score, play.server.teams["France"]));
    }

    /// <summary>
    /// With 1500 s away, the player goes from 2 to 4 tries, and the alarm delay of 300 matches a
    /// timer just under five minutes. With 3 tries and 5000 s away, the player reaches 5, so the
    /// alarm is cancelled and no timer shows.
    /// </summary>
    [Theory]
    [InlineData(2, 1500, 4, "startAlarm(", ", 300)")]
    [InlineData(3, 5000, 5, "CancelAlarm(77)", null)]
    public void TriesMissedWhileAwayComeBackAtLogin(int balls, int away, int back, string alarm, string delay)
    {
        using var play = new Play();
        play.Guest();
        // Push id 77 is the id the login code passes to the alarm calls.
        PlayerPrefs.SetInt("push_id", 77);
        play.Player.balls = balls;
        play.Player.changed = DateTime.UtcNow.AddSeconds(-away);
        play.Do("pause");
        play.Said();
        var view = play.Do("resume", "click Start", "wait 1");
        var said = play.Said();
        Assert.Equal(back, play.Player.balls);
        Assert.Contains(alarm + (delay == null ? "" : "77, Flappy Ball 2018, All attempts have been restored, Brazil needs more goals to win" + delay), said);
        if (delay != null) Assert.Matches("timer text \"04:5\\d\"", view);
        else Assert.DoesNotContain("timer", view);
    }

    [Fact]
    public void InterstitialEveryFifthAndRatingEveryEighthScoreScreenUntilRated()
    {
        using var play = new Play(adsFill: "unity");
        play.Guest();
        var ads = new List<int>();
        var rates = new List<int>();
        // Choosing Later at screen 8 keeps the prompt coming back. Choosing Rate at 16 stops it,
        // so screen 24 shows only an ad.
        for (int screen = 1; screen <= 24; screen++)
        {
            Menu().ShowAds();
            if (play.Said().Contains("ad unity video")) ads.Add(screen);
            if (GameObject.Find("Rate") != null)
            {
                rates.Add(screen);
                play.Do(screen == 8 ? "click Later" : "click Rate");
            }
        }
        Assert.Equal(new[] { 5, 10, 15, 20 }, ads);
        Assert.Equal(new[] { 8, 16 }, rates);
    }

    [Fact]
    public void WithNoAdTheNoAdsDialogLetsThePlayerGoOn()
    {
        using var play = new Play();
        play.Guest();
        play.Player.balls = 0;
        // With no tries left, the tap after Start brings up the FreeAds option. No ad fill is set,
        // so clicking it opens noAds.
        play.Do("pause", "resume", "click Start", "tap");
        Assert.Contains("  noAds\n    Ok\n", play.Do("click FreeAds"));
        Assert.DoesNotContain("noAds", play.Do("click Ok"));
        Assert.Contains("  noBalls\n", play.Do("tap"));
    }

    [Fact]
    public void LeaderboardSignsInReportsTheRecordThenShows()
    {
        using (var play = new Play(playGamesPlayer: "p1"))
        {
            play.Guest();
            PlayerPrefs.SetInt("Record", 12);
            play.Do("touch Leaderboard");
            Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: p1 12\n", play.Said());
        }
        // Without a signed-in player, nothing is reported and Aut is set to 1.
        using (var play = new Play())
        {
            play.Do("touch Leaderboard");
            Assert.DoesNotContain("leaderboard", play.Said());
            Assert.Equal(1, PlayerPrefs.GetInt("Aut"));
        }
    }
}
