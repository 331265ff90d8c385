/*
 * Keeps one plane flying near the player. Start spawns the first one. A coroutine then waits a
 * random 30 to 60 seconds by default and spawns another only if none exists. Update moves and
 * shrinks the current plane according to its distance from the player, and destroys it past 800
 * units.
 */
using UnityEngine;
using System.Collections;

public class DistantPlane : MonoBehaviour {
    [SerializeField]
    private GameObject planeToSpawn;

    [SerializeField]
    private float minSpawnRate = 30;
    [SerializeField]
    private float maxSpawnRate = 60;

    [SerializeField]
	private float flightSpeed;
	
    private Transform _player;
    private Transform currentPlane;

    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player").transform;
        spawnPlane();
        StartCoroutine(planeSpawner());
    }

    IEnumerator planeSpawner()
    {
        while(true)
        {
            if (currentPlane == null)
                yield return null;

            yield return new WaitForSeconds(Random.Range(minSpawnRate, maxSpawnRate));

            if (currentPlane == null)
                spawnPlane();
        }
    }

	void Update ()
    {   
        if(currentPlane == null)
            return;

        float distance = Vector3.Distance(_player.transform.position, currentPlane.position);
        // Speed and scale both fall linearly with distance: full at 0 units, half at 500, and 0.2
        // at 800, where the plane is destroyed.
        float flyAdjustedSpeed = flightSpeed * (1 - (distance/1000));
        currentPlane.Translate(Vector3.forward* flyAdjustedSpeed * Time.deltaTime);

        float adjustedScale = 1 - (distance / 1000);
        currentPlane.localScale = new Vector3(adjustedScale, adjustedScale, adjustedScale);


        if (distance > 800)
        {
            Destroy(currentPlane.gameObject);
            currentPlane = null;
        }
	}


    void spawnPlane()
    {
        GameObject spawnedPlane = Instantiate(planeToSpawn, transform.position, Quaternion.identity) as GameObject;
        spawnedPlane.transform.parent = this.transform;
        setupPlane(spawnedPlane);
        currentPlane = spawnedPlane.transform;
    }

    void setupPlane(GameObject plane)
    {
        // The integer overloads give offsets from -600 to 599 on each axis around the player, and
        // the height is then fixed at 355.
        Vector3 randPosition = new Vector3(Random.Range(-600, 600), 0, Random.Range(-600, 600));
        randPosition += _player.position;
        randPosition.y = 355;
        plane.transform.position = randPosition;

        plane.transform.rotation = Quaternion.LookRotation(_player.position - plane.transform.position);
        // Keeps only the yaw of the look rotation, so the plane flies level toward the player.
        plane.transform.localRotation = Quaternion.Euler(new Vector3(0, plane.transform.localEulerAngles.y, 0));
    }
}
