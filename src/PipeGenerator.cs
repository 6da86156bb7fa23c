/*
 * Spawns pipes at x = 1 on a repeating timer, picks the prefab by GameController.Scores and a
 * random height within ±Spread, and stores that height in LastHeight.
 */
using UnityEngine;

public class PipeGenerator : MonoBehaviour {

    public GameObject PipePrefab1;
    public GameObject PipePrefab2;
    public GameObject PipePrefab3;
    public GameObject PipePrefab4;
    public float RespawnTime = 1.0f;
    public float HH = 1.0f;
    public float Spread = 1.0f;
    public static float LastHeight = 0f;

    // Use this for initialization
    public void StartGenerator () {
        UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks; 
        // The method is invoked by name: the first spawn comes after RespawnTime seconds, then one
        // every RespawnTime.
        InvokeRepeating("GeneratePipe", RespawnTime, RespawnTime);

    }

    public void StopGenerator()
    {
        CancelInvoke("GeneratePipe");
    }

    private void GeneratePipe()
    {
        float randomY = 0;
        if(HH == 0){
           randomY = UnityEngine.Random.Range(-Spread,Spread);
        }else {
            // The height is drawn from ±HH and then clamped to ±Spread, so with HH 3 and Spread 1
            // a draw of 2.4 becomes 1.
            randomY = Mathf.Clamp(UnityEngine.Random.Range(-HH,HH), -Spread, Spread);
        }
            // The thresholds are inclusive: scores up to 10 use prefab 1, up to 20 prefab 2, up to
            // 50 prefab 3, and anything higher prefab 4.
            if (GameController.Scores <= 10)
            {
                Instantiate(PipePrefab1, new Vector3(1, randomY, 0), Quaternion.identity);
            }
            else if (GameController.Scores <= 20)
            {
                Instantiate(PipePrefab2, new Vector3(1, randomY, 0), Quaternion.identity);
            }
            else if (GameController.Scores <= 50)
            {
                Instantiate(PipePrefab3, new Vector3(1, randomY, 0), Quaternion.identity);
            }
            else
            {
                Instantiate(PipePrefab4, new Vector3(1, randomY, 0), Quaternion.identity);
            }
            // The last spawn height stays readable through static LastHeight.
            LastHeight = randomY;


        




    }




}
