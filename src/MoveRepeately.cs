/*
 * Scrolls the object left from its starting x in a loop, wrapping every TileSizeX units, and stops
 * updating once GameController.GameOver is set.
 */
using UnityEngine;

public class MoveRepeately : MonoBehaviour {

    public float Speed;
    public float TileSizeX;

    private Vector3 startPosition;
   

   
	// Use this for initialization
	void Start () {
        startPosition = transform.position;
    }
	
	// Update is called once per frame
	void Update () {
        if (GameController.GameOver)
        {
            enabled = false;

        }


        // With Speed 2 and TileSizeX 5 at 3.5 seconds, 7 wraps to 2, so x becomes start minus 2.
        float newPosition = Mathf.Repeat(Time.time * Speed, TileSizeX);
        transform.position = new Vector3(startPosition.x - newPosition, transform.position.y, transform.position.z);
    }
}
