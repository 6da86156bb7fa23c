/*
 * Shows a score of up to four digits with four sprite renderers, each taking its digit's sprite
 * from the Numbers array, and hides or shows them together.
 */
using UnityEngine;

public class ScoresController : MonoBehaviour {

    public SpriteRenderer FirstLetter;
    public SpriteRenderer SecondLetter;
    public SpriteRenderer HundredLetter;
    public SpriteRenderer ThousandLetter;
    public Sprite[] Numbers;

    public void SetVisible(bool value)
    {
        FirstLetter.enabled = value;
        SecondLetter.enabled = value;
        HundredLetter.enabled = value;
        ThousandLetter.enabled = value;
    }

    public void SetScores(int scores)
    {
        // Splits the score by place value, so 1234 gives 1, 2, 3, 4; Numbers is indexed by digit
        // value.
        int Thousands = scores / 1000;
        int Hundreds = (scores % 1000) / 100;
        int Tens = ((scores % 1000) % 100) / 10;
        int Single = ((scores % 1000) % 100) % 10;

        ThousandLetter.sprite = Numbers[Thousands];
        HundredLetter.sprite = Numbers[Hundreds];
        FirstLetter.sprite = Numbers[Tens];
        SecondLetter.sprite = Numbers[Single];

    }


}
