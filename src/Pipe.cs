/*
 * Moves the pipe left at Speed units per second, stops on game over, and destroys it once its x
 * drops below -1.
 */
using UnityEngine;

public class Pipe : MonoBehaviour {

    public float Speed;

    // Update is called once per frame
    void Update () {
        if (GameController.GameOver)
        {
            enabled = false;

        }
        transform.Translate(-Speed * Time.deltaTime, 0 , 0);

        if (transform.position.x < -1)
        {
            Destroy(gameObject);
        }
	}
}
