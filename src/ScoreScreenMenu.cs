/*
 * Fills the score screen: it shows the current and record scores, chooses a medal sprite from the
 * score, and passes the ad request to the game controller.
 */
using UnityEngine;

public class ScoreScreenMenu : MonoBehaviour
{

	public GameController gc;
    public ScoresController CurrentScore;
    public ScoresController RecordScore;
    public SpriteRenderer Medal;
    public Sprite[] MedalSprites;

	public void ShowAds()
	{
		gc.ShowAds ();
	}

    public void SetScores(int scores)
    {
        CurrentScore.SetScores(scores);

        // Medal tiers: 1 to 5 uses sprite 0, 6 to 10 sprite 1, above 10 sprite 2; a score of 0 or
        // less leaves the sprite unchanged.
        if (scores >= 1 && scores <= 5)
        {
            Medal.sprite = MedalSprites[0];
        }

        if (scores > 5 && scores <= 10)
        {
            Medal.sprite = MedalSprites[1];
        }

        if (scores > 10)
        {
            Medal.sprite = MedalSprites[2];
        }
    }

    public void SetRecord(int scores)
    {
        RecordScore.SetScores(scores);
    }
}
