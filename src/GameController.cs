/*
 * Coordinates the scene's session flow: login, rounds, scoring and ads. Static fields carry round
 * flags, scores and per-session totals across scene reloads and are read by BirdController. Start
 * wires the LoadingController panel buttons, loads both ad types, then takes one of three paths:
 * shows the login panel, logs in again on the first Start of the process, or restores the avatar
 * and timers on later loads. StartGame spends a ball through loading. EndGame stores the best
 * score and sends statistics. Rewarded videos try Unity Ads first and AdMob second, and each
 * grants one ball.
 */
using GooglePlayGames;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using UnityEngine.Analytics;

public class GameController : MonoBehaviour {

	/// <summary>
	/// These statics outlive the scene, so Start resets Scores, GameOver and RoundStarted on each
	/// load.
	/// </summary>
	public static bool RoundStarted = false;
	public static bool GameStarted = false;
	public static bool GameOver = false;
	public static int Scores;
	public static int Record;
	public ScoresController MainScores;
	public LoadingController loading;
	public GameObject rate;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// True only until the first Start finishes, which separates the first load in a process from
    /// later reloads.
    /// </summary>
    public static bool NewGame = true;
    public static int goals = 0;
    /// <summary>
    /// Holds each round's score for the session and is cleared on every login; EndGame averages it.
    /// </summary>
    public static List<int> try_goals = new List<int>();


    void Start () {
        RequestInterstitial();
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        // Handlers are attached to the shared rewarded-video instance on each Start and taken off in
        // OnDestroy, so a reloaded scene keeps one set.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        RequestRewardedVideo();

        // Clearing listeners first means repeated Start calls leave exactly one handler on the
        // button.
        var games = loading.needLogin.transform.Find("Games").GetComponent<Button>();
        games.onClick.RemoveAllListeners();
        games.onClick.AddListener(() =>
        {
            loading.loading.SetActive(true); loading.isLoading = true;
            // Authentication and login run only when the platform user isn't signed in yet; the
            // panel is hidden either way.
            if (!Social.localUser.authenticated)
                Social.localUser.Authenticate((bool success) => {
                    if (success == true)
                    {
                        // The platform user id becomes the stored id_game used by every later
                        // server call.
                        string plr = Social.localUser.id;
                        goals = 0;
                        try_goals = new List<int>();
                        StartCoroutine(loading.login(plr));
                        PlayerPrefs.SetString("id_game", plr);
                        // Setting Aut to 1 makes later Starts skip the login panel.
                        PlayerPrefs.SetInt("Aut", 1);
                        Analytics.CustomEvent("new_session");
                    }
                    else
                        loading.noInternet.SetActive(true);
                });
            loading.needLogin.SetActive(false);
        });

        var guest = loading.needLogin.transform.Find("Guest").GetComponent<Button>();
        guest.onClick.RemoveAllListeners();
        guest.onClick.AddListener(() =>
        {
            loading.loading.SetActive(true); loading.isLoading = true;
            // Guests are identified by the device's unique identifier instead of a platform id.
            string plr = SystemInfo.deviceUniqueIdentifier;
            goals = 0;
            try_goals = new List<int>();
            StartCoroutine(loading.login(plr));
            PlayerPrefs.SetString("id_game", plr);
            PlayerPrefs.SetInt("Aut", 1);
            Analytics.CustomEvent("new_session");
            loading.needLogin.SetActive(false);
        });

        // Activation makes Play Games the Social platform before any button can call Authenticate.
        GooglePlayGames.PlayGamesPlatform.Activate();
		// With Aut unset the login panel is shown. On the first Start the stored id is used to log
		// in again, falling back to the device id. On later reloads the saved team avatar, life
		// bar, ball check and one-second timer are restored.
		if (PlayerPrefs.GetInt("Aut",0)==0)
        {
            loading.needLogin.SetActive(true);
        }
        else if (NewGame)
        {
            loading.loading.SetActive(true); loading.isLoading = true;
            goals = 0;
            try_goals = new List<int>();
            Analytics.CustomEvent("new_session");
            StartCoroutine(loading.login(PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier)));
        }
        else
        {
            // If no team matches the saved name, the bird keeps its current sprite.
            var team = loading.team.Find(t => t.name == PlayerPrefs.GetString("team"));
            if (team != null)
            {
                var avtr = GameObject.Find("Bird").transform.Find("Sprite");
                avtr.GetComponent<SpriteRenderer>().sprite = team.img;
            }
            loading.lifeBar.SetActive(true);
            loading.checkBall();
            loading.InvokeRepeating("initTimer", 0, 1f);
        }

        var free = loading.noBalls.transform.Find("FreeAds").GetComponent<Button>();
        free.onClick.RemoveAllListeners();
        free.onClick.AddListener(() =>
        {
            // isLoading blocks bird input until an ad result handler or the no-ads Ok button
            // clears it.
            loading.isLoading = true;
            ShowRewardedVideo();
            loading.noBalls.SetActive(false);
        });

        var cancel = loading.noBalls.transform.Find("Cancel").GetComponent<Button>();
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(() =>
        {
            loading.noBalls.SetActive(false);
        });

        Scores = 0;
		GameOver = false;
		RoundStarted = false;
		// Clearing NewGame sends every later reload of this scene down the restore branch.
		NewGame = false;
		GameObject readyText = GameObject.Find("ReadyScreen");
		readyText.transform.position = Vector3.zero;
		MainScores.SetVisible (false);
	}

    void OnDestroy()
    {
        rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        // Each Start creates a new interstitial, so the old one is released with the scene.
        interstitial.Destroy();
    }

	void Update () {
		MainScores.SetScores (Scores);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The push flag is set before quitting.
            loading.setFlagPush(true);
            Application.Quit();
        }
            
    }

    private void RequestRewardedVideo()
    {

        string adUnitId = "ca-app-pub-0000000000000000/0000000000";
        AdRequest request = new AdRequest.Builder().Build();
        // A loaded ad is reported through HandleRewardBasedVideoLoaded, and a failed one clears
        // isLoading.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    private void RequestInterstitial()
    {
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adUnitId);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    public void StartGame()
    {
        GameStarted = true;
        RoundStarted = true;
        loading.lifeBar.SetActive(false);
        // The best score is read from prefs, defaulting to 0, so EndGame compares against the
        // stored best.
        Record = PlayerPrefs.GetInt("Record");
        GetComponent<PipeGenerator>().StartGenerator();
        MainScores.SetVisible(true);
        // Uses the same id fallback as elsewhere: id_game, or the device id if it is missing.
        StartCoroutine(loading.dec_ball(PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier)));
    }

	public void EndGame() {
		GameOver = true;
        loading.lifeBar.SetActive(true);
        loading.checkBall();
        // Strictly greater, so a tie neither rewrites the record nor reports it.
        if (Scores > Record) {
			Record = Scores;
			PlayerPrefs.SetInt("Record",Record);
			if (Social.localUser.authenticated) {
				Social.ReportScore(Record, "YOUR_LEADERBOARD_ID", (bool success) => {
				});
			}
		}
		GetComponent<PipeGenerator> ().StopGenerator ();
		GameObject scoreScreen = GameObject.FindGameObjectWithTag ("ScoreScreen");
		scoreScreen.transform.position = Vector3.zero;
		scoreScreen.GetComponent<Animator> ().enabled = true;
		ScoreScreenMenu scoresMenu = scoreScreen.GetComponent<ScoreScreenMenu> ();
		scoresMenu.SetScores (Scores);
		scoresMenu.SetRecord (Record);
        // goals keeps a running total for the session, while try_goals keeps each round's score.
        goals += Scores;
        try_goals.Add(Scores);
        float average_score = 0.0f;
        int sum = 0;
        foreach (int s in try_goals)
            sum += s;
        // Rounds of 3, 0 and 5 give 8/3, about 2.67; if every round scored 0, the average stays 0.
        if (sum > 0)
            average_score = (float)sum / try_goals.Count;
        // Sends the id, the saved team (empty if none), the best score, this round's score, the
        // session total and the average, all as strings.
        StartCoroutine(loading.set_score(PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier), PlayerPrefs.GetString("team",""),
            Record.ToString(), Scores.ToString(), goals.ToString(), average_score.ToString()));
    }

    private void ShowRewardedVideo()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        // The Unity Ads placement is tried first, then the AdMob rewarded video; otherwise the
        // no-ads panel appears, and its Ok clears isLoading. fromAds is set before either ad is
        // shown.
        try {
            if (Advertisement.IsReady("rewardedVideo"))
            {
                loading.fromAds = true;
                Advertisement.Show("rewardedVideo", options);
            }
            else if (this.rewardBasedVideo.IsLoaded())
            {
                loading.fromAds = true;
                rewardBasedVideo.Show();
            }
            else
            {
                var yes = loading.noAds.transform.Find("Ok").GetComponent<Button>();
                yes.onClick.RemoveAllListeners();
                yes.onClick.AddListener(() =>
                {
                    loading.isLoading = false;
                    loading.noAds.SetActive(false);
                });
                loading.noAds.SetActive(true);
            }
        }
        catch(Exception err)
        {
            // If Unity Ads throws, the same AdMob-or-panel fallback runs.
            if (this.rewardBasedVideo.IsLoaded())
            {
                loading.fromAds = true;
                rewardBasedVideo.Show();
            }
            else
            {
                var yes = loading.noAds.transform.Find("Ok").GetComponent<Button>();
                yes.onClick.RemoveAllListeners();
                yes.onClick.AddListener(() => {
                    loading.isLoading = false;
                    loading.noAds.SetActive(false);
                });
                loading.noAds.SetActive(true);
            }
        }


       
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only Finished grants a ball; every result clears isLoading so the bird accepts taps
        // again.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed - Offer a reward to the player");
                StartCoroutine(loading.inc_ball_ads(PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier), 1));
                loading.isLoading = false;
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped - Do NOT reward the player");
                loading.isLoading = false;
                break;
            case ShowResult.Failed:
                loading.isLoading = false;
                Debug.LogError("Video failed to show");
                break;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
        loading.isLoading = false;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
        // Closing clears isLoading whether or not a reward was earned.
        loading.isLoading = false;
    }

     public void HandleRewardBasedVideoRewarded(object sender, Reward args)
     {
          string type = args.Type;
          double amount = args.Amount;
            Debug.Log("Video completed - Offer a reward to the player");
            // One ball is granted regardless of args.Amount, which is only logged.
            StartCoroutine(loading.inc_ball_ads(PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier), 1));
            loading.isLoading = false;
            print(
              "HandleRewardBasedVideoRewarded event received for "
                          + amount.ToString() + " " + type);
     }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void ShowAds()
    {
		// Mj counts calls: values 0 to 3 are incremented, and at 4 an ad is attempted and the
		// count resets, so every fifth call tries to show an ad.
		if (PlayerPrefs.GetInt ("Mj", 0) == 4) {
            try
            {
                if (Advertisement.IsReady("video"))
                {
                    loading.fromAds = true;
                    Advertisement.Show("video");
                }
                else if (interstitial.IsLoaded())
                {
                    loading.fromAds = true;
                    interstitial.Show();
                }
            }
            catch(Exception err)
            {

                if (interstitial.IsLoaded())
                {
                    loading.fromAds = true;
                    interstitial.Show();
                }
            }
				// The reset happens even when no ad was ready, so a missed turn is not retried.
				PlayerPrefs.SetInt ("Mj", 0);
		} else {
			PlayerPrefs.SetInt ("Mj", PlayerPrefs.GetInt ("Mj", 0) + 1);
		}
			
		// Until "rate" is set nonzero, RT counts calls; on the eighth call the rate panel replaces
		// loading.buttons and RT starts over.
		if (PlayerPrefs.GetInt ("rate", 0) == 0) {
            if (PlayerPrefs.GetInt("RT", 0) == 7)
            {
                rate.SetActive(true);
                loading.buttons.SetActive(false);
                PlayerPrefs.SetInt("RT", 0);
            }
            else
            {
                PlayerPrefs.SetInt("RT", PlayerPrefs.GetInt("RT", 0) + 1);
            }
        }
	}
}
