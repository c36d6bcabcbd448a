/*
 * Spawns moving obstacles on a timer, but only in single player or on the network server; on a
 * client it switches itself and its GameObject off. Once the game manager exists and the race is
 * ready, Init hooks Reset to the manager's reset event. After the start delay, every spawnTimeMax
 * seconds it either places a prefab on lockToSpline and sets it to follow the spline, or places
 * one at the transformed start point and sets it to follow a straight line. A spawn is skipped
 * when its start point is in view, and each spawned obstacle gets an ObstacleAI holding its path,
 * speed and a link back to this generator.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleGenerator : MonoBehaviour
{
    /********************************
    // ObstacleGenerator Script									//
    // This script is generating spline based or  //
    // default based obstacles				//
    /********************************/

    public Vector3 startingPoint;
    /// <summary>
    /// startingPoint and this end point are in the generator's local space and are only used when
    /// lockToSpline is null.
    /// </summary>
    public Vector3 endingPooint;
    /// <summary>
    /// Obstacle prefabs; Init reads the first entry, so the list must hold at least one before the
    /// race starts.
    /// </summary>
    public List<GameObject> spawnableObject = null;
    /// <summary>
    /// One of these, picked at random, rides on each spline obstacle; an empty list adds none, and
    /// line mode never uses it.
    /// </summary>
    public List<GameObject> spawnableCollectibles = null;
    /// <summary>
    /// Seconds since the last spawn attempt or Reset, checked against spawnTimeMax.
    /// </summary>
    private float spawnTime = 0.0f;
    public float spawnTimeMax = 10.0f;
    /// <summary>
    /// Counted down before any spawn, while spawnTime still adds up; with 5 here and spawnTimeMax
    /// 10, the first attempt comes about 10 s after Init, not 15.
    /// </summary>
    public float timeToStartSpawning = 0.0f;
    /// <summary>
    /// Raised on each spawn attempt and lowered by NotifyDeletion.
    /// </summary>
    private int instanceNumber = 0;
    public float objectSpeed = 10.0f;

    private GameObject obstacle;
    private GameObject collectible;

    /// <summary>
    /// Prefab of the previous spline spawn, seeded with the first list entry in Init.
    /// </summary>
    private GameObject lastSpawn;

    public Spline lockToSpline;
    public Spline asideSpline;
    /// <summary>
    /// Both values go to GetPositionOnSpline for the end points, and the start value also to
    /// ConvertNormalizedParameterToDistance for the AI's starting position.
    /// </summary>
    public float startingDistanceOnSpline = 0;
    public float endingDistanceOnSpline = 0;

    /// <summary>
    /// -1 sends spline obstacles toward distance 0; any other value sends them toward the spline's
    /// full Length.
    /// </summary>
    public int dir = -1;

    private bool isInit = false;

    /// <summary>
    /// Needs the game manager instance and a non-empty prefab list; Update calls it once, since
    /// isInit then stays true.
    /// </summary>
    public void Init()
    {
        SkateGameManager.Instance.OnReset += Reset;
        lastSpawn = spawnableObject[0];
		isInit = true;
	}
    
    /// <summary>
    /// Only lowers the live count by one.
    /// </summary>
    public void NotifyDeletion(GameObject g, float TimeTo = 0)
    {
        instanceNumber--;
    }

    /// <summary>
    /// Restarts the spawn interval; the start delay and live count are left unchanged.
    /// </summary>
    public void Reset()
    {
        spawnTime = 0.0f;
    }

    void Update()
    {
        // A client turns off both this script and its GameObject, so it does no more checks after
        // that.
        if (GlobalInformation.SinglePlayer || Network.isServer)
        { }
        else
        {
            enabled = false;
            gameObject.SetActive(false);
            return;
        }
        // Until the manager exists and ReadyToStartRace is set, no timer runs.
        if (!isInit)
        {
            if (SkateGameManager.Instance && GlobalInformation.ReadyToStartRace)
            {
                Init();
            }
            return;
        }

        // While paused neither spawnTime nor the start delay advances.
        if (SkateGameManager.Instance.IsPaused())
        {
            return;
        }

        spawnTime += Time.deltaTime;
        if (timeToStartSpawning <= 0.0f)
        {
            if (spawnTime > spawnTimeMax)
            {
                spawnTime = 0.0f;
                // The count and timer change before the visibility check below, so a skipped spawn
                // still restarts the interval and raises instanceNumber.
                instanceNumber++;

                if (lockToSpline != null)
                {
                    Vector3 v1 = lockToSpline.GetPositionOnSpline(startingDistanceOnSpline);

                    Vector3 v2 = lockToSpline.GetPositionOnSpline(endingDistanceOnSpline);

					Vector3 viewportPos = Camera.main.WorldToViewportPoint(v1);
					// Skips when the start point lies inside the viewport and between 0 and 100
					// units in front of the camera; viewport (0.5, 0.5, 40) skips, while (1.2,
					// 0.5, 40) or depth 150 spawns.
					if(viewportPos.x > 0.0f && viewportPos.x < 1.0f && viewportPos.y > 0.0f && viewportPos.y < 1.0f && viewportPos.z > 0.0f && viewportPos.z < 100.0f)
					{
						return;
					}

                    // With several prefabs the previous one is left out of the random pick, so two
                    // spline spawns in a row differ unless the list holds duplicates.
                    if (spawnableObject.Count > 1)
                    {
                        spawnableObject.Remove(lastSpawn);
                        GameObject spawnedObstacle = spawnableObject[Random.Range(0, spawnableObject.Count)];

                        // Single player creates a local copy; otherwise Network.Instantiate in
                        // group 0 creates it over the network.
                        obstacle = GlobalInformation.SinglePlayer? Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation) as GameObject:Network.Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation, 0) as GameObject;

                        // Puts the previous prefab back at the end of the list, making it a
                        // candidate again next time.
                        spawnableObject.Add(lastSpawn);

                        lastSpawn = spawnedObstacle;
                    }
                    else
                    {
                        GameObject spawnedObstacle = spawnableObject[0];

                        obstacle = GlobalInformation.SinglePlayer ? Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation) as GameObject : Network.Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation, 0) as GameObject;
                    }

                    //Randomize collectible
                    if (spawnableCollectibles.Count > 0)
                    {
                        GameObject spawnedCollectible = spawnableCollectibles[Random.Range(0, spawnableCollectibles.Count)];

                        // In single player the collectible starts at the prefab's own pose and in
                        // multiplayer at v1; both are then parented to the obstacle and set 3.5
                        // units up in its local space.
                        collectible = (GameObject)(GlobalInformation.SinglePlayer ? Instantiate(spawnedCollectible) as GameObject : Network.Instantiate(spawnedCollectible, v1, spawnedCollectible.transform.rotation, 0)); ;
                        collectible.transform.parent = obstacle.transform;
                        collectible.transform.localPosition = new Vector3(0, 3.5f, 0.0f);
                    }

                    // Turns the obstacle to face the end point before its AI is set up.
                    obstacle.transform.LookAt(v2);

                    // Uses an ObstacleAI already on the prefab and adds one only when it is
                    // missing.
                    ObstacleAI component = obstacle.GetComponent<ObstacleAI>();
                    if (component == null)
                        component = obstacle.AddComponent<ObstacleAI>();

                    component.movementMode = ObstacleAI.ObstacleMovement.FOLLOW_SPLINE;

                    component.parentGenerator = this;
                    component.v1 = v1;
                    component.v2 = v2;
                    component.position = lockToSpline.ConvertNormalizedParameterToDistance(startingDistanceOnSpline);
                    // e.g. with a spline Length of 200, dir 1 runs the obstacle to 200 and dir -1
                    // back to 0.
                    component.endPosition = dir == -1 ? 0.0f : lockToSpline.Length;
                    component.objectSpeed = objectSpeed;
                    component.spline = lockToSpline;
                    component.asideSpline = asideSpline;
                    component.dir = dir;
                    component.ParticleEffectsOn = SkateGameManager.Instance.ParticleEffectsOn;

                }
                else
                {
                    // Moving or rotating the generator moves the line path with it.
                    Vector3 v1 = this.transform.TransformPoint(startingPoint);
                    Vector3 v2 = this.transform.TransformPoint(endingPooint);

					Vector3 viewportPos = Camera.main.WorldToViewportPoint(v1);
					// Skips when the start point is inside the viewport and a ray from the camera
					// toward it, reaching 10 units past it, hits any collider; unlike spline mode
					// there is no depth limit.
					if(viewportPos.x > 0.0f && viewportPos.x < 1.0f && viewportPos.y > 0.0f && viewportPos.y < 1.0f && Physics.Raycast(Camera.main.transform.position, v1 - Camera.main.transform.position, Vector3.Distance(Camera.main.transform.position, v1) + 10.0f))
					{
						return;
					}

                    // Any prefab may be picked here, including the last one used.
                    GameObject spawnedObstacle = spawnableObject[Random.Range(0, spawnableObject.Count)];

                    obstacle = GlobalInformation.SinglePlayer ? Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation) as GameObject : Network.Instantiate(spawnedObstacle, v1, spawnedObstacle.transform.rotation, 0) as GameObject;

                    obstacle.transform.LookAt(v2);

                    ObstacleAI component = obstacle.GetComponent<ObstacleAI>();
                    if (component == null)
                        component = obstacle.AddComponent<ObstacleAI>();

                    component.movementMode = ObstacleAI.ObstacleMovement.FOLLOW_LINE;

                    component.parentGenerator = this;
                    component.v1 = v1;
                    component.v2 = v2;
                    component.objectSpeed = objectSpeed;
                    component.ParticleEffectsOn = SkateGameManager.Instance.ParticleEffectsOn;

                }

            }
        }
        else
            timeToStartSpawning -= Time.deltaTime;
    }

    /// <summary>
    /// In the editor, marks the start point with a green sphere and the end point with a red one,
    /// both 1 unit, using the same spline or local-point rule as spawning.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (lockToSpline != null)
        {
            Vector3 v1 = lockToSpline.GetPositionOnSpline(startingDistanceOnSpline); ;

            Vector3 v2 = lockToSpline.GetPositionOnSpline(endingDistanceOnSpline);

            Gizmos.color = new Color(0, 1, 0);
            Gizmos.DrawSphere(v1, 1.0f);

            Gizmos.color = new Color(1, 0, 0);
            Gizmos.DrawSphere(v2, 1.0f);
        }
        else
        {
            Vector3 v1 = this.transform.TransformPoint(startingPoint);
            Vector3 v2 = this.transform.TransformPoint(endingPooint);

            Gizmos.color = new Color(0, 1, 0);

            Gizmos.DrawSphere(v1, 1.0f);

            Gizmos.color = new Color(1, 0, 0);

            Gizmos.DrawSphere(v2, 1.0f);
        }
    }
}
