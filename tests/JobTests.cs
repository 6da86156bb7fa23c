/*
 * Drives the example's scene end to end through Play, which starts a fresh run with its own
 * in-memory server for each test. Each test types commands such as click, tap, touch, wait, pause
 * and key, then checks the printed view tree. It also checks the output lines from Said, the
 * server's stored player and team state, PlayerPrefs and GameController's static flags. Play's
 * helpers cover the common steps: Guest signs in and picks a team, FlyTo taps toward the next gap
 * until it reaches a score, and Die waits for the crash. Tests run one at a time because Play sets
 * process-wide environment variables and Engine output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test a job of shared/JOBS.md, typed into the example's scene.
public class JobTests
{
    [Fact]
    public void FirstLaunchShowsSignInAndReadyScreenWithHiddenDigits()
    {
        using var play = new Play();
        var view = play.Do("show");
        Assert.Contains("  needLogin\n    Games\n    Guest\n", view);
        Assert.Contains("ReadyScreen text \"Tap to play\"", view);
        Assert.Contains("MainScores\n  Thousands\n  Hundreds\n  Tens\n  Units\n", view);
        // Play leaves ADS_FILL unset here, so the rewarded video reports no fill as soon as the
        // scene starts.
        Assert.Contains("log HandleRewardBasedVideoFailedToLoad event received with message: No fill", play.Said());
    }

    [Fact]
    public void GuestLogsInWithTheDeviceIdAndGetsTheTeamList()
    {
        using var play = new Play();
        var view = play.Do("click Guest");
        // For a new id, the server seeds balls from the start_balls the game posts to user_au.php,
        // so 5 is the game's starting number of tries.
        Assert.Equal(5, play.Player.balls);
        Assert.Equal(7, Regex.Matches(view, "selectTeamItem\\(Clone\\)").Count);
        Assert.DoesNotContain("needLogin", view);
    }

    [Fact]
    public void PlayGamesSignsInThePlayerOrShowsNoInternet()
    {
        using (var play = new Play(playGamesPlayer: "p1"))
        {
            play.Do("click Games");
            Assert.Equal(5, play.server.players["p1"].balls);
            Assert.Contains("analytics new_session", play.Said());
        }
        // Without PLAY_GAMES_PLAYER the Games sign-in fails, and the no-internet panel opens
        // instead of the team list.
        using (var play = new Play())
            Assert.Contains("  noInternet\n", play.Do("click Games"));
    }

    [Fact]
    public void ChoosingATeamStoresItAndDressesTheBird()
    {
        using var play = new Play();
        var names = Regex.Matches(play.Do("click Guest"), "Name text \"(\\w+)\"").Select(m => m.Groups[1].Value).ToList();
        // The names must already be in the order that OrderBy's default string comparison gives.
        Assert.Equal(names.OrderBy(n => n), names);
        var view = play.Do("click Spain");
        Assert.Equal("Spain", play.Player.team);
        // The bird starts at (-0.50, 0.00), and its Sprite child switches to the chosen team's
        // sprite.
        Assert.Contains("Bird (-0.50, 0.00)\n  Sprite sprite Spain\n", view);
        // Five white ball images match the five tries a new guest starts with.
        Assert.Equal(5, Regex.Matches(view, "Ball\\d image ball RGBA\\(1, 1, 1, 1\\)").Count);
        Assert.DoesNotContain("selectTeam", view);
    }

    [Fact]
    public void RankingListsTeamsByGoalsAndStartClosesIt()
    {
        using var play = new Play();
        play.Guest("Brazil");
        // France is given 7 goals directly, against the 0 Brazil got from set_team.php. Because
        // teams_parse.php sorts by descending goals, France must be ranked first and Brazil
        // second.
        play.server.teams["France"] = 7;
        var view = play.Do("touch Ranking");
        Assert.Contains("rankTeamItem(Clone)\n        Pos text \"1\"\n        Name text \"France\"\n        Goals text \"7\"\n        Logo image France", view);
        Assert.Contains("Pos text \"2\"\n        Name text \"Brazil\"\n        Goals text \"0\"", view);
        // While the ranking is open the buttons panel is hidden. Start closes the ranking and
        // brings back the buttons and the life bar.
        Assert.DoesNotContain("  buttons", view);
        view = play.Do("click Start");
        Assert.DoesNotContain("rankTeam", view);
        Assert.Contains("  buttons", view);
        Assert.Contains("  lifeBar", view);
    }

    [Fact]
    public void TapStartsARoundThatSpendsATryAndFlies()
    {
        using var play = new Play();
        play.Guest();
        var view = play.Do("tap");
        Assert.DoesNotContain("ReadyScreen", view);
        Assert.Contains("MainScores\n  Thousands sprite 0\n  Hundreds sprite 0\n  Tens sprite 0\n  Units sprite 0\n", view);
        // The tap posted balls_dec, so set_balls.php lowered the stored tries from 5 to max(0, 5 -
        // 1) = 4.
        Assert.Equal(4, play.Player.balls);
        Assert.Contains("sound Fly", play.Said());
        // After 0.1 s the bird has risen slightly with its nose up at 26 degrees. After another
        // 0.5 s it is falling, and the tilt shows as 300 or more because Quaternion.Euler wraps
        // angles into 0..360.
        Assert.Matches("Bird \\(-0.50, 0.0\\d\\) rot 26\n", play.Do("wait 0.1"));
        Assert.Matches("Bird \\(-0.50, -?0.\\d\\d\\) rot 3\\d\\d\n", play.Do("wait 0.5"));
        // Two more taps keep the bird airborne long enough for the first pipe clone to appear.
        Assert.Contains("Pipe1(Clone)", play.Do("tap", "wait 0.5", "tap", "wait 0.5"));
        // Child 4 of the life bar is the fifth ball. It turns grey once one of the five tries is
        // spent.
        Assert.Equal("RGBA(0.5, 0.5, 0.5, 1)", GameObject.Find("Loading").GetComponent<LoadingController>().lifeBar.transform.GetChild(4).GetComponent<UnityEngine.UI.Image>().color.ToString());
    }

    [Fact]
    public void FlyingThroughAGapScores()
    {
        using var play = new Play();
        play.Guest();
        play.FlyTo(1);
        // FlyTo already asserts a score of 1, and here the digits must read 0001.
        Assert.Contains("MainScores\n  Thousands sprite 0\n  Hundreds sprite 0\n  Tens sprite 0\n  Units sprite 1\n", play.Do("show"));
        Assert.Contains("sound Scores", play.Said());
    }

    [Fact]
    public void GameOverShowsTheScoreScreenAndReportsTheRound()
    {
        using var play = new Play();
        play.Guest("Brazil");
        play.FlyTo(1);
        var view = play.Die();
        Assert.Contains("sound Die\nsound Hit\n", play.Said());
        // With a first score of 1 the record also becomes 1, and the medal is bronze.
        Assert.Contains("ScoreScreen\n  CurrentScore\n    Thousands sprite 0\n    Hundreds sprite 0\n    Tens sprite 0\n    Units sprite 1\n  RecordScore\n    Thousands sprite 0\n    Hundreds sprite 0\n    Tens sprite 0\n    Units sprite 1\n  Medal sprite bronze\n  Restart (-0.50, -0.50)", view);
        Assert.Equal(1, PlayerPrefs.GetInt("Record"));
        // set_score.php keeps the higher of the old and posted scores and stores both goal fields
        // as posted, so the game must have sent 1, "1" and "1".
        Assert.Equal((1, "1", "1"), (play.Player.score, play.Player.goals, play.Player.sr_goals));
        // Brazil started at 0 from set_team.php and gained the posted score_add, here 1.
        Assert.Equal(1, play.server.teams["Brazil"]);
    }

    [Fact]
    public void RestartLoadsTheSceneAgainWithTeamLifeBarAndTimer()
    {
        using var play = new Play();
        play.Guest("Russia");
        play.Do("tap");
        play.Die();
        // Restart reloads the scene. Because a try was spent at the tap, the timer counts down
        // from 10:00 and shows 09:5x a second later.
        var view = play.Do("touch Restart", "wait 1");
        Assert.Contains("ReadyScreen", view);
        Assert.Contains("Bird (-0.50, 0.00)\n  Sprite sprite Russia\n", view);
        Assert.Contains("  lifeBar\n", view);
        Assert.Matches("timer text \"09:5\\d\"", view);
        // The score screen is back in its reset state, with blank digits.
        Assert.Contains("ScoreScreen\n  CurrentScore\n    Thousands\n", view);
    }

    [Fact]
    public void OutOfTriesOffersTheNoBallsDialog()
    {
        using var play = new Play();
        play.Do("tap");
        // With no sign-in, tapping leads back to the sign-in panel instead of starting a round.
        Assert.Contains("  needLogin\n", play.Do("tap"));
        play.Guest();
        play.Player.balls = 0;
        // Pause and resume make the game log in again, so it reads the zeroed tries from
        // user_au.php before the next tap.
        play.Do("pause", "resume", "click Start");
        var view = play.Do("tap");
        // With no tries left, a tap opens noBalls and the ready screen stays up. Cancel closes the
        // dialog.
        Assert.Contains("  noBalls\n    FreeAds\n    Cancel\n", view);
        Assert.Contains("ReadyScreen", view);
        Assert.DoesNotContain("noBalls", play.Do("click Cancel"));
    }

    [Theory]
    [InlineData("unity", "ad unity rewardedVideo")]
    [InlineData("google", "ad google rewarded video")]
    public void AnAdGivesATry(string fill, string ad)
    {
        // With "unity", the stub's IsReady returns true and Show logs "ad unity rewardedVideo".
        // The "google" row expects the other network's log line.
        using var play = new Play(adsFill: fill);
        play.Guest();
        play.Player.balls = 0;
        play.Do("pause", "resume", "click Start", "touch Restart", "wait 1", "tap");
        var view = play.Do("click FreeAds");
        var said = play.Said();
        Assert.Contains(ad, said);
        Assert.Single(Regex.Matches(said, "Video completed"));
        // One completed video gives one try: set_balls.php without balls_dec adds one, capped at
        // start_balls, so 0 becomes 1.
        Assert.Equal(1, play.Player.balls);
        Assert.Single(Regex.Matches(view, "Ball\\d image ball RGBA\\(1, 1, 1, 1\\)"));
        // The change of tries resets the server's changed time, so the timer restarts at 10:00 or
        // just under.
        Assert.Matches("timer text \"(09:5\\d|10:00)\"", view);
        Assert.Contains("startAlarm(", said);
        play.Do("pause", "resume");
        said = play.Said();
        Assert.EndsWith("runPush = False\n", said);
        Assert.DoesNotContain("new_session", said);
    }

    [Fact]
    public void TriesComeBackEveryTenMinutes()
    {
        using var play = new Play();
        play.Guest();
        play.Do("tap");
        // Dying after the tap that spent a try shows the timer just under ten minutes.
        Assert.Matches("timer text \"09:5\\d\"", play.Die());
        var view = play.Do("wait 600");
        // After ten minutes the tries are back at five and the timer is gone. The scheduled alarm
        // is cancelled because nothing is left to count down.
        Assert.Equal(5, play.Player.balls);
        Assert.DoesNotContain("timer", view);
        Assert.Contains("CancelAlarm", play.Said());
    }

    [Fact]
    public void LeaderboardShowsTheRecordReportedAtGameOver()
    {
        using var play = new Play(playGamesPlayer: "p1");
        // This repeats Guest's steps for a Play Games player, so the score is reported under p1.
        play.Do("click Games", "click Brazil", "wait 1.1");
        play.FlyTo(1);
        play.Die();
        play.Do("touch Leaderboard");
        // The record of 1 reported at game over comes back as p1's entry on the leaderboard.
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: p1 1\n", play.Said());
    }

    [Fact]
    public void ShareSendsTheRecordAndTeamInBothLanguages()
    {
        using var play = new Play();
        play.Guest("Germany");
        // Setting Record in PlayerPrefs is enough for Share to use 12, with no round played.
        PlayerPrefs.SetInt("Record", 12);
        play.Do("touch Share");
        var said = play.Said();
        // Both the Russian and the English share texts must carry the record and the team name.
        Assert.Contains("android com.JalreLor.testshare.MainActivity.StartShare(Рекомендовать приложение, Мой лучший результат: 12 \\n Помогите Germany", said);
        Assert.Contains("Recommend application, My best result: 12 \\n Help Germany win the World Cup", said);
    }

    [Fact]
    public void SocialButtonsOpenTheirPages()
    {
        using var play = new Play();
        play.Do("touch Facebook", "touch Twitter");
        // Only the url lines are kept, and they must be exactly these two, in the order the
        // buttons were touched.
        Assert.Equal("url https://www.facebook.com/ExampleAppPage\nurl https://twitter.com/ExampleAppPage\n", string.Concat(play.Said().Split('\n').Where(l => l.StartsWith("url")).Select(l => l + "\n")));
    }

    [Fact]
    public void EveryFifthScoreScreenShowsAnInterstitial()
    {
        using var play = new Play(adsFill: "google");
        play.Guest();
        for (int round = 1; round <= 5; round++)
        {
            play.Do("touch Restart", "tap");
            play.Die();
            // Said clears the output on each call, so each check sees only that round's lines. The
            // interstitial log must appear on the fifth score screen and on no earlier one.
            Assert.Equal(round == 5, play.Said().Contains("ad google interstitial"));
        }
    }

    [Fact]
    public void EveryEighthScoreScreenAsksForARatingUntilRated()
    {
        using var play = new Play();
        play.Guest();
        // With RT at 7, the next game over counts as the eighth, which replaces the buttons with
        // the rating prompt.
        PlayerPrefs.SetInt("RT", 7);
        play.Do("tap");
        var view = play.Die();
        Assert.Contains("Rate\n  Rate\n  Later\n", view);
        Assert.DoesNotContain("  buttons", view);
        view = play.Do("click Rate");
        Assert.Contains("url market://details?id=com.JalreLor.FlappyBall2018", play.Said());
        Assert.Contains("  buttons", view);
        Assert.DoesNotContain("Rate\n", view);
        // After Rate, the market page is opened and rate is stored as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("rate"));
    }

    [Fact]
    public void ResumeStartsANewGameThatLogsInAgain()
    {
        using var play = new Play();
        play.Guest("Spain");
        play.Do("pause");
        Assert.Contains("runPush = True", play.Said());
        var view = play.Do("resume");
        // Resuming logs in again, and the user_au.php reply already carries team Spain, so the
        // team's name and sprite are restored.
        Assert.Contains("{\"team\":\"Spain\"", play.Said());
        Assert.Contains("Name text \"Spain\"", view);
        Assert.Contains("Sprite sprite Spain", view);
    }

    [Fact]
    public void BackKeySetsTheFlagAndQuits()
    {
        using var play = new Play();
        play.Do("key Escape");
        Assert.Contains("runPush = True", play.Said());
        // Escape both logs runPush = True and sets the engine's quit flag.
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void NoConnectionShowsNoInternetAndResetTriesAgain()
    {
        using var play = new Play(serverUp: false);
        Assert.Contains("  noInternet\n    Reset\n", play.Do("click Guest"));
        // The port Play reserved has no listener, so every request fails until a Server is started
        // on that same port. Reset then retries and the team list appears.
        play.server = new Server(play.port);
        var view = play.Do("click Reset");
        Assert.DoesNotContain("noInternet", view);
        Assert.Contains("selectTeamItem(Clone)", view);
    }

    [Fact]
    public void GroundAndPipesScrollAndStopAtGameOver()
    {
        using var play = new Play();
        float Ground() => GameObject.Find("Ground").transform.position.x;
        var xs = Enumerable.Range(0, 8).Select(i => { play.Do("wait 0.25"); return Ground(); }).ToList();
        // Before sign-in, the ground is sampled eight times 0.25 s apart. It must move left at
        // least once and jump right at least once, as it scrolls and then wraps back.
        Assert.Contains(xs.Zip(xs.Skip(1)), p => p.Second < p.First);
        Assert.Contains(xs.Zip(xs.Skip(1)), p => p.Second > p.First);
        play.Guest();
        play.FlyTo(2);
        // During the round no pipe may be left of x = -1.
        Assert.All(UnityEngine.Object.FindObjectsOfType<Pipe>(), p => Assert.True(p.transform.position.x >= -1));
        play.Die();
        var pipes = UnityEngine.Object.FindObjectsOfType<Pipe>().Select(p => p.transform.position.x).ToList();
        var ground = Ground();
        play.Do("wait 1");
        // After game over, a further second moves neither the pipes nor the ground.
        Assert.Equal(pipes, UnityEngine.Object.FindObjectsOfType<Pipe>().Select(p => p.transform.position.x));
        Assert.Equal(ground, Ground());
    }
}
