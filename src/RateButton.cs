/*
 * Rating prompt: Rate records that the player chose to rate and opens the store page, and both
 * actions close the prompt and show the main buttons again.
 */
using UnityEngine;

public class RateButton : MonoBehaviour
{
	public LoadingController loading;	

	public void Rate()
	{
		PlayerPrefs.SetInt ("rate", 1);
		Application.OpenURL("market://details?id=com.JalreLor.FlappyBall2018");
		this.gameObject.SetActive (false);
		loading.buttons.SetActive (true);
	}

	public void Cancel()
	{
		this.gameObject.SetActive (false);
		loading.buttons.SetActive (true);
	}
}
