/*
 * Starts the game on the first tap once loading is finished.
 */
using UnityEngine;

public class ReadyScreen : MonoBehaviour
{
    public LoadingController loading;
	// Update is called once per frame
	void Update () 
    {
        if (Input.GetButtonDown("Fire1") && !loading.isLoading)
        {   

			// A tap starts play only with at least one ball stored or a round already in progress.
			if (PlayerPrefs.GetInt ("balls", 0) > 0 || GameController.RoundStarted) {
            GameObject.Find("_GameController").GetComponent<GameController>().StartGame();
            this.gameObject.SetActive(false);
			}
        }
    }
}
