/*
 * Drives the player's bird: reads taps, gates the first jump on stored balls and login state,
 * tilts the sprite by vertical speed, and reacts to trigger contacts. A contact with an "Obstacle"
 * ends the game through the object named "_GameController" and disables this component. A contact
 * with "Scores" adds to the static score shared with GameController.
 */
using UnityEngine;

public class BirdController : MonoBehaviour {
    public float JumpForce = 100f;

    public AudioClip FlyClip;
    public AudioClip DieClip;
    public AudioClip HitClip;
    public AudioClip ScoresClip;

    private float sinceJump;
    public LoadingController loading;

    void Update() {
        // Taps are ignored while loading.isLoading is set, for example during login or an ad.
        if (Input.GetButtonDown("Fire1") && !loading.isLoading) {
            // Once a round is running, the stored ball count no longer gates jumping.
            if (PlayerPrefs.GetInt("balls", 0) > 0 || GameController.RoundStarted)
            {
                Wing();
            }
            else if(!GameController.GameOver && !GameController.RoundStarted)
            {
                if (PlayerPrefs.GetInt("Aut", 0) == 0)
                {
                    loading.needLogin.SetActive(true);
                }
                else
                {
                    loading.noBalls.SetActive(true);
                }

            }
        }
        // Each rotation starts from identity, not from the current tilt. Rising at vy 0.1 gives 10
        // degrees, capped at 26. Falling at vy -1 gives 40 degrees nose-down, capped at 90.
        // Between -0.05 and 0 the tilt is left as it is.
        if (GetComponent<Rigidbody2D>().velocity.y >= 0) {
            transform.rotation = Quaternion.RotateTowards(Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, 26), GetComponent<Rigidbody2D>().velocity.y * 100);
        }
        else if(GetComponent<Rigidbody2D>().velocity.y < -0.05) {
            transform.rotation = Quaternion.RotateTowards(Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, 270), -GetComponent<Rigidbody2D>().velocity.y * 40);
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.gameObject.tag == "Obstacle" && !GameController.GameOver) {
            Die();
        }
        else if (col.gameObject.tag == "Scores" && !GameController.GameOver)
        {
            // Disabling the collider stops the same score trigger from counting twice.
            col.enabled = false;
            GetScore();
        }
    }
    void Wing() {
        // Clearing isKinematic lets gravity act from this jump on.
        GetComponent<Rigidbody2D>().isKinematic = false;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        // Velocity is replaced, not added, so every jump gives the same upward speed however fast
        // the bird was falling.
        GetComponent<Rigidbody2D>().velocity = Vector2.up * JumpForce;
        AudioSource.PlayClipAtPoint(FlyClip, Camera.main.transform.position);
    }
    void Die() {
        GameObject.Find("_GameController").GetComponent<GameController>().EndGame();
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        // Disabling this component stops Update, so there is no more input or tilting after death.
        this.enabled = false;
        AudioSource.PlayClipAtPoint(DieClip, Camera.main.transform.position);
        AudioSource.PlayClipAtPoint(HitClip, Camera.main.transform.position);
    }

    void GetScore() {
        GameController.Scores++;
        AudioSource.PlayClipAtPoint(ScoresClip, Camera.main.transform.position);
    }
}
