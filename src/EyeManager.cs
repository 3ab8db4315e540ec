/*
 * While playing, waits a random interval and, if the day fraction is in the night window, spawns a
 * random eye prefab on the horizontal plane around the player. The eye is removed after a few
 * seconds, or as soon as the player comes close. A no_herobrine file in the persistent data path
 * keeps the loop from starting.
 */
using UnityEngine;
using System.Collections;

public class EyeManager : MonoBehaviour
{
    public string[] eyes;

    public Transform player;
    public DayTimeManager timeManager;

    public int minSpawnFrequency = 300;
    public int maxSpawnFrequency = 600;

    public int minEyeDuration = 2;
    public int maxEyeDuration = 5;

    public int minEyeDistance = 60;
    public int maxEyeDistance = 100;

    public float eveningStart = 0.85f;
    public float morningEnd = 0.15f;

    void Start()
    {
        if (player == null)
            player = GameObject.FindGameObjectWithTag("Player").transform;

        string herobrineDisabler = System.IO.Path.Combine(Application.persistentDataPath, "no_herobrine");
        if (System.IO.File.Exists(herobrineDisabler))
        {
            Debug.Log("Disabling evil");
            return; 
        }
        else
        {
            StartCoroutine(EyeLoop());
        }
    }

    IEnumerator EyeLoop()
    {
        while (Application.isPlaying)
        {
            // Integer Random.Range excludes the maximum, so waits run 300 to 599 seconds with the
            // defaults.
            yield return new WaitForSeconds(Random.Range(minSpawnFrequency, maxSpawnFrequency));
            float timeOfDay = timeManager.time;
            timeOfDay -= Mathf.Floor(timeOfDay);
            // The window wraps midnight, so the fraction must be above evening start or below
            // morning end, for example 0.9 or 0.1.
            if (timeOfDay > eveningStart || timeOfDay < morningEnd)
            {
                GameObject eye = SpawnEyes();

                if (eye == null)
                    continue;

                // This is an integer draw, so the eye stays 2 to 4 whole seconds with the
                // defaults.
                float duration = Random.Range(minEyeDuration, maxEyeDuration);

                for (int i = 0; i < duration; i++)
                {
                    yield return new WaitForSeconds(1);
                    if ((player.position - eye.transform.position).sqrMagnitude < minEyeDistance * minEyeDistance)
                        break;
                }
                if (eye != null)
                    Destroy(eye);
            }
        }
    }

    GameObject SpawnEyes()
    {
        Vector3 destination = player.position;
        Vector3 direction = new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f));
        direction.Normalize();

        // Normalizing a near-zero vector yields zero; such draws return null and skip the cycle.
        if (direction.sqrMagnitude < 0.9)
        {
            return null;
        }

        direction *= Random.Range(minEyeDistance, maxEyeDistance);
        destination += direction;

        int select = Random.Range(0, eyes.Length);

        GameObject prefab = (GameObject)Resources.Load(eyes[select]);
        GameObject go = (GameObject)Instantiate(prefab, destination, player.rotation);
        go.transform.parent = transform;
        return go;
    }
}
