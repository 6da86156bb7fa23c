/*
 * Runs the game's startup and lives system. On launch it logs the player in against a web backend,
 * restores the saved team and ball count, and then shows either a team picker or a team ranking.
 * Every server coroutine first requests isinternet.php and shows the noInternet panel if that
 * request errors. Balls come back one per rekBall seconds: a once-per-second InvokeRepeating of
 * initTimer feeds IncTimer, which advances a countdown, reports restored balls, refreshes the life
 * bar and schedules or cancels an Android alarm through a native plugin. The PlayerPrefs keys
 * balls, rek, team and push_id hold the state these paths share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SimpleJSON;

public class LoadingController : MonoBehaviour
{


	public GameObject loading;
	public GameObject noInternet;
	public GameObject needLogin;
	public GameObject selectTeam;
	public GameObject selectTeamItem;
	public GameObject selectTeamContent;
	public GameObject rankTeam;
	public GameObject rankTeamItem;
	public GameObject rankTeamContent;
	public GameObject buttons;
	public GameObject noBalls;
	public GameObject noAds;
	public GameObject lifeBar;
	public Text timer;
	/// <summary>
	/// While true, ReadyScreen ignores taps; the team picker, the ranking Start button, Reset and a
	/// resume that reloads the scene all clear it.
	/// </summary>
	public bool isLoading = false;
	/// <summary>
	/// When true, the next resume from pause only clears this flag and keeps the scene instead of
	/// reloading it.
	/// </summary>
	public bool fromAds = false;

	/// <summary>
	/// Inspector-edited pairing of a team name with its logo; names are matched against the saved
	/// team and the server's ranking names.
	/// </summary>
	[System.Serializable]
	public class Team {
		public string name;
		public Sprite img;
	}

	public List<Team> team = new List<Team>();

	/// <summary>
	/// Created in Start; every push method calls into it, so they need Start to have run first.
	/// </summary>
	AndroidJavaObject nativeObj;

	/// <summary>
	/// Makes OnApplicationPause ignore its first call and only clear this flag.
	/// </summary>
	bool firstPause = true;

	public string link = "http://api.example/fball18/";

	/// <summary>
	/// Maximum ball count; regeneration stops and the timer hides once the stored count reaches it.
	/// </summary>
	int startBalls = 5;

	/// <summary>
	/// Seconds needed to restore one ball, and the value the rek countdown is reset to.
	/// </summary>
	int rekBall = 600;

	void Start()
	{
        if (nativeObj == null)
        {
            nativeObj = new AndroidJavaObject("com.zalnorix.notificationplugin.AlarmReceiver");
        }
        // The plugin's runPush flag stays false while the game is in the foreground;
        // OnApplicationPause sets it true when the app is paused.
        setFlagPush(false);


		// The Reset button on the no-internet panel reloads the current scene flagged as a new
		// game.
		Button reset = noInternet.transform.Find("Reset").GetComponent<Button> ();

		reset.onClick.RemoveAllListeners ();
		reset.onClick.AddListener (delegate {
			isLoading = false;
			GameController.NewGame = true;
			selectTeam.SetActive (false);
			Application.LoadLevel(Application.loadedLevel);
		
		});
	}

	void OnApplicationPause (bool paused) {

		if (!firstPause) {

			// Resuming reloads the scene unless the pause came from an ad.
			if (!paused) {

				if (!fromAds) {
					isLoading = false;
					GameController.NewGame = true;
					selectTeam.SetActive (false);
                    Application.LoadLevel (Application.loadedLevel);
				} else {
					fromAds = false;
                    setFlagPush(false);


				}

			}
            else
            {
                setFlagPush(true);
            }

		}
		firstPause = false;
	}

	public void cancelPush()
	{
		// A push_id of 0 means no alarm is recorded; zeroing it after cancelling makes the next
		// setPush pick a new id.
		if (PlayerPrefs.GetInt("push_id",0) != 0) {

		nativeObj.CallStatic ("CancelAlarm", PlayerPrefs.GetInt("push_id",0));
		PlayerPrefs.SetInt("push_id",0);
		}


	}


	public void setFlagPush(bool can)
	{
		nativeObj.SetStatic<bool>("runPush",can);
	}

	public void setPush(int delay)
	{	int id=-1;
		// A recorded id is reused; otherwise Random.Range with int bounds yields 1 to 9999, so the
		// id is never the 0 sentinel.
		if (PlayerPrefs.GetInt("push_id",0) != 0) {
			id=PlayerPrefs.GetInt("push_id",0);
		} else id=Random.Range(1,10000);
		// Callers pass the delay as the seconds left until every ball is restored.
		nativeObj.CallStatic ("startAlarm",id, "Flappy Ball 2018", "All attempts have been restored", PlayerPrefs.GetString("team")+" needs more goals to win",delay);
		PlayerPrefs.SetInt("push_id",id);
	}


	public IEnumerator login (string id_game)
	{

		// Only the error of this probe matters; its body is ignored.
		WWW www = new WWW(link + "isinternet.php");
		yield return www;


		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

		WWWForm form = new WWWForm();
		string url = link + "user_au.php";
		form.AddField("id_game", id_game);
		form.AddField("start_balls", startBalls.ToString());
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("operating_system", SystemInfo.operatingSystem);	
		form.AddField("language", Application.systemLanguage.ToString());


		WWW www1 = new WWW (url, form);
		yield return www1;

Debug.Log(www1.text);
		// A body of literally null means no user data; nothing further runs and the loading panel
		// stays up.
		if (!(www1.text.Trim().Equals("null"))) {

				JSONNode json = JSONNode.Parse(www1.text);
				if (json != null)
				{
					PlayerPrefs.SetString("team", json["team"].Value);
					PlayerPrefs.SetInt("Record", json["score"].AsInt);

					// The server count is capped at startBalls, e.g. 7 is stored as 5.
					if(json["balls"].AsInt > startBalls)
						PlayerPrefs.SetInt("balls", startBalls);
					else PlayerPrefs.SetInt("balls", json["balls"].AsInt);


					// For a returning user below the maximum, the countdown restarts at a full
					// period and the server's lost seconds are applied at once, which can restore
					// several balls in one call.
					if (!json["is_new"].AsBool)
					{
						if (json["balls"].AsInt < startBalls)
						{
						int seconds = json["lost"].AsInt;
						Debug.Log(seconds);
						PlayerPrefs.SetInt("rek", rekBall);

						IncTimer (seconds);
						}
					}

					if (string.IsNullOrEmpty (json["team"].Value)) {
						Debug.Log ("no team"); 
						// Sorts the inspector list in place by name, so later lookups and the
						// picker both use the sorted order.
						team.Sort((Team team1, Team team2) => { return team1.name.CompareTo(team2.name); });

							// Old picker items are destroyed from the last child backwards before
							// the list is rebuilt.
							int childs = selectTeamContent.transform.childCount;
							for (int i = childs - 1; i >= 0; i--)
								GameObject.Destroy(selectTeamContent.transform.GetChild(i).gameObject);

						foreach(Team t in team) {
							GameObject go = Instantiate (selectTeamItem) as GameObject;
							go.transform.Find ("Name").GetComponent<Text>().text = t.name;
							go.transform.Find ("Logo").GetComponent<Image>().sprite = t.img;

							Button btn = go.GetComponent<Button> ();

							// Each listener captures this iteration's t and sp, so every button
							// applies its own team.
							Sprite sp = t.img;
							btn.onClick.RemoveAllListeners ();
							btn.onClick.AddListener (delegate {
								PlayerPrefs.SetString ("team", t.name);
								GameObject.Find ("Bird").transform.Find ("Sprite").GetComponent<SpriteRenderer> ().sprite = sp;
								StartCoroutine(set_team (id_game, t.name));
								isLoading = false;
								selectTeam.SetActive (false);
								lifeBar.SetActive(true);
								checkBall ();
								// The per-second regeneration tick only starts once a team is
								// chosen.
								InvokeRepeating ("initTimer", 1F, 1F);
							});

							go.transform.SetParent (selectTeamContent.transform, false);

						}

						loading.SetActive (false);
						selectTeam.SetActive (true);

					} else {
							// A saved team restores the bird sprite only if its name is in the
							// inspector list; the tick starts right away and the ranking is
							// loaded.
							var chosen = team.Find (t => t.name == PlayerPrefs.GetString ("team"));

							if (chosen != null) {
						GameObject.Find ("Bird").transform.Find ("Sprite").GetComponent<SpriteRenderer> ().sprite = chosen.img;
							}

						InvokeRepeating ("initTimer", 1F, 1F);

						StartCoroutine (parse_teams (id_game));
					}
				}


		}

		}
		
	}

	public IEnumerator set_team (string id_game, string teamName)
	{
		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

		WWWForm form = new WWWForm();
		// The response is only logged.
		string url = link + "set_team.php";
		form.AddField("id_game", id_game);
		form.AddField("team", teamName);
		WWW www1 = new WWW (url, form);
		yield return www1;

		Debug.Log (www1.text);
	
	}
	}

	public IEnumerator inc_ball_ads (string id_game, int inc)
	{
		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

			// One set_balls request per ball, each marked as an ad reward.
			for (int i = 0; i < inc; i++) {
				WWWForm form = new WWWForm();
				string url = link + "set_balls.php";
				form.AddField("id_game", id_game);
				form.AddField("balls_inc", 1);
				form.AddField("ads", 1);

		WWW www1 = new WWW (url, form);
		yield return www1;

				Debug.Log (www1.text);
		if (!(www1.text.Trim().Equals("null"))) {

			JSONNode json = JSONNode.Parse(www1.text);
			if (json != null)
			{
						
				PlayerPrefs.SetInt("balls", json["balls"].AsInt);


						// Only the first response resets the countdown and applies the server's
						// lost seconds; later ones just update the stored count.
						if (i == 0) {

				int seconds = json ["lost"].AsInt;
							Debug.Log (seconds);

							PlayerPrefs.SetInt ("rek", rekBall);
							IncTimer (seconds);

						}
					}
				}
			}

		// Seconds until the count is full: e.g. 3 balls with rek 450 gives 2*600 - (600-450) =
		// 1050.
		int delay = (startBalls - PlayerPrefs.GetInt ("balls")) * rekBall - (rekBall - PlayerPrefs.GetInt ("rek"));
		setPush(delay);
		}

	}

	public IEnumerator inc_ball (string id_game, int inc)
	{
		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

			// One request per restored ball; the stored count is set by IncTimer, not from these
			// responses.
			for (int i = 0; i < inc; i++) {
		WWWForm form = new WWWForm();
		string url = link + "set_balls.php";
		form.AddField("id_game", id_game);
				form.AddField("balls_inc", 1);
		WWW www1 = new WWW (url, form);
		yield return www1;

				Debug.Log (www1.text);
		if (!(www1.text.Trim().Equals("null"))) {

			JSONNode json = JSONNode.Parse(www1.text);
			if (json != null)
			{

				}
					}
				}
			}

	
	}

	public IEnumerator dec_ball (string id_game)
	{
		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

		WWWForm form = new WWWForm();
		string url = link + "set_balls.php";
		form.AddField("id_game", id_game);
			form.AddField("balls_dec", 1);
			// new_dec is sent only when the stored count, defaulting to startBalls, is full before
			// this spend.
			if (PlayerPrefs.GetInt("balls",startBalls) == startBalls)
			form.AddField("new_dec", 1);
		WWW www1 = new WWW (url, form);
		yield return www1;

		Debug.Log (www1.text);
			if (!(www1.text.Trim().Equals("null"))) {

				JSONNode json = JSONNode.Parse(www1.text);
				if (json != null)
				{
					PlayerPrefs.SetInt("balls", json["balls"].AsInt);
				
				}
			}

			int delay = (startBalls - PlayerPrefs.GetInt ("balls")) * rekBall - (rekBall - PlayerPrefs.GetInt ("rek"));
			setPush(delay);


	}
	}

	public IEnumerator set_score (string id_game, string teamName, string record, string add_score, string goals, string average_goals)
	{

		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");
		// Posts the round's statistics; the response is only logged.
		WWWForm form = new WWWForm();
		string url = link + "set_score.php";
		form.AddField("id_game", id_game);
		form.AddField("team", teamName);
		form.AddField("score", record);
		form.AddField("score_add", add_score);
		form.AddField("goals", goals);
		form.AddField("sr_goals", average_goals);
		WWW www1 = new WWW (url, form);
		yield return www1;
		Debug.Log (www1.text);
		}
	}

	public IEnumerator parse_teams (string id_game)
	{
		WWW www = new WWW(link + "isinternet.php");
		yield return www; 

		if(www.error != null)
		{
			Debug.Log ("checkInternetConnection - false");
			noInternet.SetActive(true);
		}
		else
		{
			Debug.Log ("checkInternetConnection - true");

		WWWForm form = new WWWForm();
		string url = link + "teams_parse.php";
		form.AddField("id_game", id_game);

		WWW www1 = new WWW (url, form);
		yield return www1;

		Debug.Log(www1.text);

		if (!(www1.text.Trim().Equals("null"))) {

			// AsArray yields null for a non-array body, which skips the whole ranking build.
			JSONArray json = JSONNode.Parse(www1.text).AsArray;

			if (json != null)
			{

					int childs = rankTeamContent.transform.childCount;
					for (int i = childs - 1; i >= 0; i--)
						GameObject.Destroy(rankTeamContent.transform.GetChild(i).gameObject);


					// Start hides the ranking and shows the menu and life bar.
					Button btn = rankTeam.transform.Find ("Start").GetComponent<Button> ();

					btn.onClick.RemoveAllListeners ();
					btn.onClick.AddListener (delegate {
						isLoading = false;
						rankTeam.SetActive(false);
						buttons.SetActive(true);
						lifeBar.SetActive(true);
						checkBall();
					});

					// Positions are 1-based and follow the server's order.
					int position = 1;
				foreach(JSONNode js in json)
				{
					GameObject go = Instantiate (rankTeamItem) as GameObject;
					go.transform.Find ("Name").GetComponent<Text>().text = js["name"].Value;
						go.transform.Find ("Pos").GetComponent<Text>().text = position.ToString();
						// A logo is set only when the row name matches an inspector team.
						var known = team.Find (t => t.name == js["name"].Value);

						if (known != null) {
							go.transform.Find ("Logo").GetComponent<Image>().sprite = known.img;
						}
					go.transform.Find ("Goals").GetComponent<Text>().text = js["score"].Value;

					go.transform.SetParent (rankTeamContent.transform, false);
						position++;
				}


					rankTeam.SetActive (true);
					loading.SetActive (false);
					buttons.SetActive (false);

			

			}

		}
			}
		}

	/// <summary>
	/// Child i is white when balls &gt;= i+1: with 3 balls and 5 children, children 0 to 2 are
	/// white and 3 to 4 grey.
	/// </summary>
	public void checkBall()
	{
		int childs = lifeBar.transform.childCount;
		for (int i = 0; i < childs; i++) {
			if (PlayerPrefs.GetInt("balls", 0) >= i+1)
			lifeBar.transform.GetChild(i).GetComponent<Image>().color = Color.white;
			else lifeBar.transform.GetChild(i).GetComponent<Image>().color = Color.grey;

		}
	}

	/// <summary>
	/// Called by name through InvokeRepeating, so renaming it silently stops the tick.
	/// </summary>
	public void initTimer()
	{
		IncTimer (1);

	}

	/// <summary>
	/// Advances the regeneration countdown by the given seconds, restores any balls that became
	/// due, then updates the timer, the notification and the life bar.
	/// </summary>
	void IncTimer(int seconds)
	{
		int balls = PlayerPrefs.GetInt("balls", startBalls);

		if (balls < startBalls) {

			int rek = PlayerPrefs.GetInt("rek", rekBall);
			rek -= seconds;

			if (rek < 0) {
				int ball = 1;

				// Integer division and remainder keep the dividend's sign: balls 1, rek 100,
				// seconds 1400 gives rek -1300, ball 1 + 2 = 3, rem -100.
				ball += rek / -rekBall;
				int rem = rek % -rekBall;

				int newBalls = (balls + ball) > startBalls ? startBalls : (balls + ball);

				int inc = newBalls - balls;


				// Continuing the example, newBalls is 4 and inc is 3; the id falls back to the
				// device identifier when none is stored.
				StartCoroutine (inc_ball (PlayerPrefs.GetString("id_game", SystemInfo.deviceUniqueIdentifier), inc));
				PlayerPrefs.SetInt ("balls", newBalls);

				// Full restores the whole period; otherwise the leftover carries over, e.g. 600 +
				// (-100) = 500.
				rek = (newBalls == startBalls) ? rekBall : (rekBall + rem);

				PlayerPrefs.SetInt ("rek", rek);

				if (newBalls != startBalls)
				{
					// For the example, (5-4)*600 - (600-500) = 500 seconds until full.
					int delay = (startBalls - PlayerPrefs.GetInt ("balls")) * rekBall - (rekBall - PlayerPrefs.GetInt ("rek"));
					setPush(delay);
				}
				else
				{
					cancelPush();
				}

			} else {
				PlayerPrefs.SetInt ("rek", rek);
			}
			// Visibility uses the count read at the start of this call, and the timer shows only
			// while the life bar is active.
			if (balls == startBalls)
				timer.gameObject.SetActive (false);
			else {
				
				if (lifeBar.activeInHierarchy) {
					timer.gameObject.SetActive (true);
					timer.text = getTimer (PlayerPrefs.GetInt ("rek", rekBall));
				} else {
					timer.gameObject.SetActive (false);
				}
			
			}
		} else {
			// At the maximum, the countdown is held at a full period.
			timer.gameObject.SetActive (false);
			PlayerPrefs.SetInt ("rek", rekBall);
		}

		checkBall ();
	}

	public string getTimer(int seconds)
	{
		// Only the Minutes and Seconds parts are formatted, so 500 becomes "08:20" and hours are
		// dropped.
		System.TimeSpan t = System.TimeSpan.FromSeconds( seconds );

		string answer;
		string answer1;
			answer =  t.Minutes <= 9 ? "0" + t.Minutes + ":": t.Minutes + ":";

		answer1 =  t.Seconds <= 9 ? "0" + t.Seconds : t.Seconds + "";

		return (answer + answer1).Trim();

	}

}
