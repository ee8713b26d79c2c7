/*
 * Streams scenery and traffic past a player whose z never changes: each frame it reads the
 * player's speed, adds it to a shared travel distance, and moves every spawned piece backward by
 * that speed instead of moving the player. Start chooses the environment and traffic definitions,
 * lays down the first scenery, and turns spawn definitions into countdown instances. Update runs a
 * fixed order: scenery first (which may set a flag that suppresses repeating spawns near area
 * changes), then the one-shot optimized spawn list, then the normal list, then traffic movement,
 * destroying objects that have travelled far enough. Every spawned or registered object is
 * recorded in a statistics record that also caps how many ambulances, vans and long vehicles a
 * random object-set pick may add. Scenery pieces are recycled through a pool matched by name
 * rather than destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackControlSystem : MonoBehaviour
{
    /// <summary>
    /// Must carry PlayerBehaviour and SoundSet components; its z, read once in Start, is the line
    /// used for the overtake sound and passed-object checks.
    /// </summary>
    public GameObject playerObject;
    public EnvironmentSetup environmentSetup;
    public TrafficSetup trafficSetup;
    /// <summary>
    /// Preferred over trafficSetup when assigned, but only when no LevelSetup is in effect.
    /// </summary>
    public TrafficSetupFromFile trafficSetupFromCSV;
    public PrefabLinkDefinitions prefabLinkSetup;
    /// <summary>
    /// Overridden by the game manager's active level when there is one; supplies environment,
    /// traffic and length together.
    /// </summary>
    public LevelSetup levelSetup;
    /// <summary>
    /// Spawned once, through a generated spawn point, when the travel distance reaches a positive
    /// level length.
    /// </summary>
    public GameObject levelEndTrigger;
    /// <summary>
    /// When true, traffic definitions are cut into segmentSize slices that are appended in random
    /// order as the player advances, and no level-end trigger is added.
    /// </summary>
    public bool randomizeLevel;

    /// <summary>
    /// Travel in units, measured relative to the player, after which a traffic object is destroyed
    /// or a scenery piece goes back to the pool.
    /// </summary>
    public float destructionDistance = 50.0f;
    /// <summary>
    /// Length of each random segment and the spacing between refills in randomized mode.
    /// </summary>
    public float segmentSize = 100.0f;

    private EnvironmentSetup currentEnvironmentSetup;
    private TrafficSetupBase currentTrafficSetup;

    /// <summary>
    /// Scenery pieces currently on screen; moved and recycled in UpdateEnvironmentSystemObjects.
    /// </summary>
    List<EnvironmentObjectInfo> environmentObjects = new List<EnvironmentObjectInfo>();
    /// <summary>
    /// Every moving object this system owns, whether spawned here or added through
    /// RegisterTrackObject.
    /// </summary>
    List<ObjectInfo> trafficObjects = new List<ObjectInfo>();
    /// <summary>
    /// Chosen one placement ahead so its size can be measured before it is placed.
    /// </summary>
    GameObject nextEnvironmentPiece;
    float currentEnvironmentSpeed;

    /// <summary>
    /// Set while scenery nears an area change; the normal spawn set then skips repeating,
    /// non-enforced spawns.
    /// </summary>
    bool preventObjectsOnTrack;

    /// <summary>
    /// Properties of live objects, kept in step by AddObjectToInfoSet and RemoveObjectFromInfoSet.
    /// </summary>
    List<TrackObjectProperties> infoset = new List<TrackObjectProperties>();
    TrackStatistics trackStatistics = new TrackStatistics();

    /// <summary>
    /// Read once in Start and never refreshed.
    /// </summary>
    float playerPositionZ;
    PlayerBehaviour playerBehaviour;
    AudioSource playerAudioSource;

    /// <summary>
    /// Points that trigger by time or distance, may repeat, and may carry pattern overrides.
    /// </summary>
    private List<SpawnPointInstance> activeSpawnPoints;
    /// <summary>
    /// Points that trigger by distance only and fire once.
    /// </summary>
    private List<SpawnPointInstance> activeSpawnPoints_OptimizedSet;

    private GameObject trackObjectsContainer;
    private Dictionary<string, List<GameObject>> roadObjectPool = new Dictionary<string, List<GameObject>>();
    private List<GameObject> environmentPool = new List<GameObject>();

    /// <summary>
    /// Index k holds definitions whose start distance falls in [k*segmentSize, (k+1)*segmentSize);
    /// filled only in randomized mode.
    /// </summary>
    private List<List<TrafficSetupBase.SpawnPoint>> spawnPointSegments;
    /// <summary>
    /// Value of distance + segmentSize at the last refill; TryAddNewSegment compares against it.
    /// </summary>
    private float previousFillDistance;

    /// <summary>
    /// Per-frame values written once in Update so every step uses the same speed and time step.
    /// </summary>
    private float currentPlayerSpeed;
    private float deltaTime;
    private float distanceChange;
    private float distance;

    /// <summary>
    /// Plane renderer of the last placed piece; stays null until the first placement, which marks
    /// the very first call.
    /// </summary>
    private Renderer prevObjectRenderer;
    /// <summary>
    /// Plane renderer of the prefab waiting to be placed; only its size is used.
    /// </summary>
    private Renderer nextObjectRenderer;

    void Start()
    {
        // Read first because every later step uses the player's z, behaviour or overtake audio
        // source.
        playerPositionZ = playerObject.transform.position.z;
        playerBehaviour = playerObject.GetComponent<PlayerBehaviour>();
        playerAudioSource = playerObject.GetComponent<SoundSet>().overtakeEffectAudioSource;

        LevelSetup setup;
        // An active level from the game manager takes precedence over the inspector's levelSetup.
        if (GameManager.instance != null)
        {
            setup = GameManager.instance.GetActiveLevelSetup();
            if (setup != null)
            {
                levelSetup = setup;
            }
        }

        // -1 marks an open-ended level; only a positive length adds a level-end trigger.
        int levelLength = -1;
        if (levelSetup != null)
        {
            currentEnvironmentSetup = levelSetup.environmentSetup;
            currentTrafficSetup = levelSetup.trafficSetup;
            levelLength = levelSetup.length;
        }
        else
        {
            currentEnvironmentSetup = environmentSetup;

            if (trafficSetupFromCSV != null)
            {
                currentTrafficSetup = trafficSetupFromCSV;
            }
            else
            {
                currentTrafficSetup = trafficSetup;
            }
        }

        playerBehaviour.SetLevelLength(levelLength);

        // Must exist before StartEnvironmentSystem, which parents the first pieces under it.
        trackObjectsContainer = new GameObject("Track objects");

        // Scenery starts before spawn points are built; both need playerBehaviour, which is set
        // above.
        StartEnvironmentSystem();
        InitializeSpawnPoints(levelLength);
    }

    void Update()
    {
        // Travel distance is speed times time; for example 20 units/s over 0.05 s adds 1.
        deltaTime = Time.deltaTime;
        currentPlayerSpeed = playerBehaviour.GetCurrentSpeed();
        distanceChange = currentPlayerSpeed * deltaTime;
        distance += distanceChange;

        // Scenery runs first because it may change preventObjectsOnTrack, which the normal set
        // reads this same frame; traffic moves last so objects spawned this frame move at once.
        UpdateEnvironmentSystem();
        UpdateSpawnPoints_OptimizedSet();
        UpdateSpawnPoints_NormalSet();
        UpdateTrafficObjects();
    }

    private void InitializeSpawnPoints(int levelLength)
    {
        // Created before the null check so the update loops find empty lists, not null, when there
        // is no traffic setup.
        activeSpawnPoints = new List<SpawnPointInstance>();
        activeSpawnPoints_OptimizedSet = new List<SpawnPointInstance>();

        if (currentTrafficSetup == null)
        {
            return;
        }

        bool optimized = false;
        // The optimized flag returned with the definitions decides which list they join.
        List<TrafficSetupBase.SpawnPoint> spawnPointDefinitions = currentTrafficSetup.GetSpawnPointDefinitions(prefabLinkSetup, out optimized);

        if (randomizeLevel)
        {
            CreateSegments(spawnPointDefinitions);
            FillInitialSegments();
        }
        else
        {
            List<SpawnPointInstance> currentSet = !optimized ? activeSpawnPoints : activeSpawnPoints_OptimizedSet;

            foreach (TrafficSetupBase.SpawnPoint item in spawnPointDefinitions)
            {
                // Counters start at the definition's start distance minus the spawner's z; a
                // startDistance of 150 with the spawner at z 50 triggers after 100 units of
                // travel.
                currentSet.Add(
                    new SpawnPointInstance()
                    {
                        setupData = item,
                        remainingDistanceToNextTrigger = item.fullSettings.startDistance - this.transform.position.z,
                        remainingTimeToNextTrigger = item.fullSettings.startTime,
                        numTimesTriggered = 0
                    }
                );
            }

            // Randomized mode never reaches this branch, so it gets no level-end trigger.
            if (levelLength > 0)
            {
                TrafficSetupBase.SpawnPoint levelEnd = new TrafficSetupBase.SpawnPoint();
                levelEnd.fullSettings.type = TrafficSetupBase.SpawnPoint.Type.SpawnObject;
                levelEnd.fullSettings.prefab = levelEndTrigger;
                levelEnd.fullSettings.triggerMode = TrafficSetupBase.SpawnPoint.TriggerMode.Distance;
                levelEnd.fullSettings.isRepeating = false;
                levelEnd.fullSettings.startDistance = levelLength;
                // Enforced so preventObjectsOnTrack cannot suppress it.
                levelEnd.fullSettings.enforceSpawn = true;

                // Always goes to the normal set, which honours the Distance trigger mode set
                // above, even when the definitions were optimized.
                activeSpawnPoints.Add(
                    new SpawnPointInstance()
                    {
                        setupData = levelEnd,
                        remainingDistanceToNextTrigger = levelEnd.fullSettings.startDistance - this.transform.position.z,
                        remainingTimeToNextTrigger = levelEnd.fullSettings.startTime,
                        numTimesTriggered = 0
                    }
                );
            }
        }
    }

    private void UpdateSpawnPoints_NormalSet()
    {
        // Runs backward so RemoveAt(i) skips nothing, and points appended by SpawnTrafficPattern
        // sit above i and first tick next frame.
        for (int i = activeSpawnPoints.Count - 1; i >= 0; i--)
        {
            SpawnPointInstance spawnPointInstance = activeSpawnPoints[i];
            TrafficSetupBase.SpawnPoint spawnPoint = spawnPointInstance.setupData;

            // Both counters fall every frame whatever the mode; only the counter for the point's
            // mode is tested.
            spawnPointInstance.remainingTimeToNextTrigger -= deltaTime;
            spawnPointInstance.remainingDistanceToNextTrigger -= distanceChange;

            if (spawnPoint.fullSettings.triggerMode == TrafficSetupBase.SpawnPoint.TriggerMode.Time && spawnPointInstance.remainingTimeToNextTrigger < 0.0f
                || spawnPoint.fullSettings.triggerMode == TrafficSetupBase.SpawnPoint.TriggerMode.Distance && spawnPointInstance.remainingDistanceToNextTrigger < 0.0f)
            {
                // The overshoot past zero becomes a backward placement offset, so an object that
                // should have appeared earlier sits where it would have moved to; remaining -3
                // places it 3 units behind the spawner.
                float zPosOffset = -spawnPointInstance.remainingDistanceToNextTrigger;

                if (spawnPoint.fullSettings.triggerMode == TrafficSetupBase.SpawnPoint.TriggerMode.Time)
                {
                    // Time mode turns the time overshoot into distance at the current player
                    // speed: -0.1 s at 30 units/s gives 3.
                    zPosOffset = -spawnPointInstance.remainingTimeToNextTrigger * currentPlayerSpeed;
                }

                if (spawnPoint.fullSettings.type == TrafficSetupBase.SpawnPoint.Type.SpawnPattern)
                {
                    // The time overshoot is passed on so the pattern's own timers start as if it
                    // had fired exactly on time.
                    float timeOffset = -spawnPointInstance.remainingTimeToNextTrigger;

                    SpawnTrafficPattern(spawnPoint, timeOffset, zPosOffset);
                }
                else if (spawnPoint.fullSettings.type == TrafficSetupBase.SpawnPoint.Type.SpawnObjectSet || spawnPoint.fullSettings.type == TrafficSetupBase.SpawnPoint.Type.SpawnObject)
                {
                    // The instance overrides are only set on points created by
                    // SpawnTrafficPattern; other points use their definition.
                    float lanePosition = !spawnPointInstance.overridesLanePosition ? spawnPoint.fullSettings.lanePosition : spawnPointInstance.lanePosition;
                    bool rotateObject = !spawnPointInstance.overrideRotation ? spawnPoint.fullSettings.rotateObjects : spawnPointInstance.rotateObject;

                    GameObject prefab = null;
                    TrafficObjectSet objectSet = null;
                    if (spawnPoint.fullSettings.type == TrafficSetupBase.SpawnPoint.Type.SpawnObject)
                    {
                        prefab = spawnPointInstance.setupData.fullSettings.prefab;
                    }
                    else
                    {
                        objectSet = spawnPointInstance.setupData.fullSettings.objectSet;
                    }

                    // Non-repeating or enforced points always spawn; only repeating, non-enforced
                    // ones are held back by preventObjectsOnTrack.
                    if (!preventObjectsOnTrack || !spawnPoint.fullSettings.isRepeating || spawnPoint.fullSettings.enforceSpawn)
                    {
                        // May return null when an object set has no allowed entry; the trigger
                        // still counts below.
                        GameObject newObject = CreateObject(prefab, objectSet, lanePosition, rotateObject, zPosOffset, spawnPoint.fullSettings.positionOffset);
                        if (newObject != null)
                        {
                            // Relative speeds are added to the player's speed each frame in
                            // UpdateTrafficObjects.
                            float objectSpeed = !spawnPointInstance.overridesSpeed ? spawnPoint.fullSettings.objectSpeed : spawnPointInstance.speed;
                            bool isSpeedRelative = spawnPoint.fullSettings.speedIsRelative;

                            trafficObjects.Add(new ObjectInfo()
                            {
                                Object = newObject,
                                IsSpeedRelative = isSpeedRelative,
                                Speed = objectSpeed,
                                LastSpeed = 0.0f,
                                Distance = 0.0f,
                                WasPassed = false,
                                SoundPlayed = false
                            });

                            AddObjectToInfoSet(newObject);
                        }
                    }
                }

                spawnPointInstance.numTimesTriggered++;
                // A numberOfTriggerTimes of zero or below never equals the count, so the point
                // keeps repeating.
                if (!spawnPointInstance.setupData.fullSettings.isRepeating || spawnPointInstance.numTimesTriggered == spawnPointInstance.setupData.fullSettings.numberOfTriggerTimes)
                {
                    spawnPointInstance = null;
                    activeSpawnPoints.RemoveAt(i);
                }
                else
                {
                    // Adding the repeat values to the overshot counters keeps spacing steady:
                    // repeatDistance 20 with remaining -3 gives 17.
                    spawnPointInstance.remainingTimeToNextTrigger += spawnPointInstance.setupData.fullSettings.repeatTime;
                    spawnPointInstance.remainingDistanceToNextTrigger += spawnPointInstance.setupData.fullSettings.repeatDistance;
                }
            }
        }
    }

    private void UpdateSpawnPoints_OptimizedSet()
    {
        for (int i = activeSpawnPoints_OptimizedSet.Count - 1; i >= 0; i--)
        {
            SpawnPointInstance spawnPointInstance = activeSpawnPoints_OptimizedSet[i];
            // Only distance is counted here; trigger mode, type, repeat and preventObjectsOnTrack
            // are not read.
            spawnPointInstance.remainingDistanceToNextTrigger -= distanceChange;

            if (spawnPointInstance.remainingDistanceToNextTrigger < 0.0f)
            {
                TrafficSetupBase.SpawnPoint.FullSetup spawnProperties = spawnPointInstance.setupData.fullSettings;

                float zPosOffset = -spawnPointInstance.remainingDistanceToNextTrigger;
                // Only the prefab is used, with no object set, so cap checks in SelectNewObject do
                // not apply.
                GameObject newObject = CreateObject(spawnProperties.prefab, null,
                                                    lanePosition: spawnProperties.lanePosition, rotateObject: spawnProperties.rotateObjects, distanceOffset: zPosOffset, specialOffset: spawnProperties.positionOffset);

                if (newObject != null)
                {
                    trafficObjects.Add(new ObjectInfo()
                    {
                        Object = newObject,
                        IsSpeedRelative = spawnProperties.speedIsRelative,
                        Speed = spawnProperties.objectSpeed,
                        LastSpeed = 0.0f,
                        Distance = 0.0f,
                        WasPassed = false,
                        SoundPlayed = false
                    });

                    AddObjectToInfoSet(newObject);
                }

                spawnPointInstance = null;
                // Removed after firing even when no object was created.
                activeSpawnPoints_OptimizedSet.RemoveAt(i);
            }
        }

        if (randomizeLevel)
        {
            // Randomized refills happen after the optimized list has ticked, so new points first
            // count down next frame.
            TryAddNewSegment();
        }
    }

    private void TryAddNewSegment()
    {
        // With segmentSize 100 and previousFillDistance 400 from FillInitialSegments, a refill
        // fires once distance passes 400, then about every 100 units.
        float extraDistance = distance + segmentSize;
        if (extraDistance - previousFillDistance > segmentSize)
        {
            // The segment always starts segmentSize ahead of the spawner, beyond the stretch
            // already filled.
            AddSegment(segmentSize);
            previousFillDistance = extraDistance;
        }
    }

    private void AddSegment(float segmentStartDistance)
    {
        // Guards AddSegment calls made when the segment list is empty.
        if (spawnPointSegments.Count == 0)
        {
            return;
        }

        // Picked uniformly at random, so the same segment can repeat.
        List<TrafficSetupBase.SpawnPoint> segmentData = spawnPointSegments[Random.Range(0, spawnPointSegments.Count)];

        foreach (TrafficSetupBase.SpawnPoint item in segmentData)
        {
            // Start distances were wrapped into their segment by CreateSegments, so adding
            // segmentStartDistance places them in the new slot; offset 30 at segment start 200
            // with the spawner at z 0 triggers after 230 units.
            activeSpawnPoints_OptimizedSet.Add(
                new SpawnPointInstance()
                {
                    setupData = item,
                    remainingDistanceToNextTrigger = item.fullSettings.startDistance - this.transform.position.z + segmentStartDistance,
                    remainingTimeToNextTrigger = item.fullSettings.startTime,
                    numTimesTriggered = 0
                }
            );
        }
    }

    private void CreateSegments(List<TrafficSetupBase.SpawnPoint> spawnPointDefinitions)
    {
        // Starts at 0, so an empty definition list still yields one empty segment and AddSegment
        // then adds nothing.
        float maxDistance = 0.0f;
        foreach (TrafficSetupBase.SpawnPoint item in spawnPointDefinitions)
        {
            if (item.fullSettings.startDistance > maxDistance)
            {
                maxDistance = item.fullSettings.startDistance;
            }
        }

        spawnPointSegments = new List<List<TrafficSetupBase.SpawnPoint>>();
        // Sizes the list from the largest start distance: 250 with segmentSize 100 gives maxIndex
        // 2, so three lists.
        int maxIndex = (int)Mathf.Floor(maxDistance / segmentSize);
        for (int i = 0; i <= maxIndex; i++)
        {
            spawnPointSegments.Add(new List<TrafficSetupBase.SpawnPoint>());
        }

        foreach (TrafficSetupBase.SpawnPoint item in spawnPointDefinitions)
        {
            float startDistance = item.fullSettings.startDistance;
            int listIndex = (int)Mathf.Floor(startDistance / segmentSize);

            spawnPointSegments[listIndex].Add(item);
            // Overwrites the SpawnPoint's start distance with its offset inside the segment (250
            // becomes 50), changing the definition objects in place.
            item.fullSettings.startDistance = Mathf.Repeat(startDistance, segmentSize);
        }
    }

    private void FillInitialSegments()
    {
        // Lays out five segments covering the first 5 * segmentSize of travel.
        for (int i = 0; i < 5; i++)
        {
            AddSegment(i * segmentSize);
        }

        // The last start placed, so TryAddNewSegment waits until distance exceeds four segments
        // before adding more.
        previousFillDistance = 4.0f * segmentSize;
    }

    private void SpawnTrafficPattern(TrafficSetupBase.SpawnPoint spawnPoint, float timeOffset, float distanceOffset)
    {
        // A point with no pattern still counts as triggered by the caller.
        if (spawnPoint == null || spawnPoint.fullSettings.pattern == null)
        {
            return;
        }

        bool optimized = false;
        // The pattern's optimized flag is ignored; all its points join the normal set.
        List<TrafficSetupBase.SpawnPoint> spawnPointDefinitions = spawnPoint.fullSettings.pattern.GetSpawnPointDefinitions(prefabLinkSetup, out optimized);

        foreach (TrafficSetupBase.SpawnPoint item in spawnPointDefinitions)
        {
            // A pattern-level override replaces each child's speed, lane or rotation; otherwise
            // the child's own value is kept.
            float objectSpeed = !spawnPoint.fullSettings.overrideSpeeds ? item.fullSettings.objectSpeed : spawnPoint.fullSettings.objectSpeed;
            float lanePosition = !spawnPoint.fullSettings.overrideLanePositions ? item.fullSettings.lanePosition : spawnPoint.fullSettings.lanePosition;
            bool rotateObject = !spawnPoint.fullSettings.overrideRotation ? item.fullSettings.rotateObjects : spawnPoint.fullSettings.rotateObjects;

            // Children start with the parent's overshoot already subtracted: startTime 1 with
            // timeOffset 0.2 leaves 0.8.
            activeSpawnPoints.Add(
                new SpawnPointInstance()
                {
                    setupData = item,
                    remainingDistanceToNextTrigger = item.fullSettings.startDistance - distanceOffset,
                    remainingTimeToNextTrigger = item.fullSettings.startTime - timeOffset,
                    numTimesTriggered = 0,
                    overridesSpeed = spawnPoint.fullSettings.overrideSpeeds,
                    speed = objectSpeed,
                    overridesLanePosition = spawnPoint.fullSettings.overrideLanePositions,
                    lanePosition = lanePosition,
                    overrideRotation = spawnPoint.fullSettings.overrideRotation,
                    rotateObject = rotateObject
                }
            );
        }
    }

    private void UpdateTrafficObjects()
    {
        for (int i = trafficObjects.Count - 1; i >= 0; i--)
        {
            ObjectInfo objInfo = trafficObjects[i];

            // Relative objects move at Speed relative to the player; absolute ones at Speed minus
            // player speed. Speed 10 with the player at 30 moves the object 20 units/s backward.
            Vector3 objectPosition = objInfo.Object.transform.position;
            float movementSpeed = objInfo.Speed;
            if (objInfo.IsSpeedRelative)
            {
                movementSpeed = currentPlayerSpeed + objInfo.Speed;
                // Kept so KnockOutObject can freeze the object at its last absolute speed.
                objInfo.LastSpeed = movementSpeed;
            }

            float positionChange = movementSpeed + -1.0f * currentPlayerSpeed;

            objectPosition.z += positionChange * deltaTime;
            objInfo.Object.transform.position = objectPosition;
            // Counts travel in either direction, so objects pulling ahead are also destroyed after
            // destructionDistance.
            objInfo.Distance += Mathf.Abs(positionChange) * deltaTime;

            // Fires once per object as it comes within 8 units ahead of the player; there is only
            // a 20% chance, and only while the player is near driving speed, not boosting and
            // alive.
            if (objectPosition.z - 8 < playerPositionZ && !objInfo.SoundPlayed)
            {
                if (currentPlayerSpeed > playerBehaviour.GetDrivingSpeed() * 0.9f
                    && !playerBehaviour.IsBoostActive() && !playerBehaviour.IsPlayerDead())
                {
                    if (Random.value < 0.2f)
                    {
                        TrackObjectProperties properties = objInfo.Object.GetComponent<TrackObjectProperties>();
                        if (properties != null && properties.isVehicle)
                        {
                            if (GameManager.instance == null || GameManager.instance.IsSoundEnabled())
                            {
                                if (!playerAudioSource.isPlaying)
                                {
                                    playerAudioSource.Play();
                                }
                            }
                        }
                    }
                }

                // Set even when no sound played, so each object gets a single chance.
                objInfo.SoundPlayed = true;
            }

            // Each object is counted once in the passed statistics when its z drops below the
            // player's.
            if (objectPosition.z < playerPositionZ && !objInfo.WasPassed)
            {
                AddObjectToPassedObjectsStatistics(objInfo);
                objInfo.WasPassed = true;
            }

            if (objInfo.Distance > destructionDistance)
            {
                GameObject objectToDestroy = objInfo.Object;
                // Removed from the list and statistics before Destroy, while its components are
                // still readable.
                trafficObjects.RemoveAt(i);
                RemoveObjectFromInfoSet(objectToDestroy);
                Destroy(objectToDestroy);
            }
        }
    }

    public void KnockOutObject(GameObject go)
    {
        // The object is dropped from tracking and statistics but not destroyed; it simply stops
        // being moved here.
        int index = trafficObjects.FindIndex(x => x.Object == go);
        if (index >= 0)
        {
            trafficObjects.RemoveAt(index);
            RemoveObjectFromInfoSet(go);
        }

        // Relative objects switch to their last absolute speed so they stop following the player's
        // speed; one not yet moved still holds LastSpeed 0 and becomes stationary in the world.
        foreach (ObjectInfo movingObject in trafficObjects)
        {
            if (movingObject.IsSpeedRelative)
            {
                movingObject.Speed = movingObject.LastSpeed;
                movingObject.IsSpeedRelative = false;
            }
        }
    }

    /// <summary>
    /// Adds an object created elsewhere; its speed is taken as absolute and it is moved, counted
    /// and destroyed like spawned traffic.
    /// </summary>
    public void RegisterTrackObject(GameObject trackObject, float objectSpeed)
    {
        TrackObjectProperties trackObjectProperties = trackObject.GetComponent<TrackObjectProperties>();
        if (trackObjectProperties != null)
        {
            trackObjectProperties.SetTrackControlSystem(this);
        }

        trafficObjects.Add(new ObjectInfo()
        {
            Object = trackObject,
            IsSpeedRelative = false,
            Speed = objectSpeed,
            LastSpeed = 0.0f,
            Distance = 0.0f,
            WasPassed = false,
            SoundPlayed = false
        });

        AddObjectToInfoSet(trackObject);
    }

    private GameObject CreateObject(GameObject definedPrefabObject, TrafficObjectSet objectSet, float lanePosition, bool rotateObject, float distanceOffset, float specialOffset)
    {
        Vector3 currentPosition = transform.position;

        GameObject prefabObject = null;
        // An explicit prefab wins over an object set; only the set path goes through the cap
        // checks in SelectNewObject.
        if (definedPrefabObject != null)
        {
            prefabObject = definedPrefabObject;
        }
        else if (objectSet != null)
        {
            prefabObject = SelectNewObject(objectSet.GetObjects());
        }

        // With neither source, or no allowed set entry, the caller gets null and adds nothing.
        if (prefabObject == null)
        {
            return null;
        }

        GameObject newObject = null;

        if (newObject == null)
        {
            newObject = (GameObject)Instantiate(prefabObject, Vector3.zero, Quaternion.identity);
        }

        Vector3 rotation = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 newObjectPosition = new Vector3(0.0f, 0.0f, 0.0f);

        // A 180 degree turn about y, applied before positioning.
        if (rotateObject)
        {
            rotation += new Vector3(0.0f, 180.0f, 0.0f);
        }

        newObjectPosition.x += lanePosition;
        newObjectPosition.z -= distanceOffset;

        newObject.transform.Rotate(rotation);
        // Final position is spawner + lane on x, minus the overshoot and plus the special offset
        // on z; lane 2, overshoot 3 and offset 5 at spawner (0,0,100) gives (2,0,102), before any
        // spawnOffset below.
        newObject.transform.position = currentPosition + newObjectPosition + new Vector3(0.0f, 0.0f, specialOffset);

        TrackObjectProperties newObjectProperties = newObject.GetComponent<TrackObjectProperties>();
        if (newObjectProperties != null)
        {
            // Added on top of the computed position and lets the object reach back to this system.
            newObject.transform.position += newObjectProperties.spawnOffset;
            newObjectProperties.SetTrackControlSystem(this);
        }

        return newObject;
    }

    private GameObject SelectNewObject(List<GameObject> sourceObjects)
    {
        int selectedIndex = -1;

        // Filters a copy so the object set's own list is left intact.
        List<GameObject> objects = new List<GameObject>(sourceObjects);
        for (int i = objects.Count - 1; i >= 0; i--)
        {
            if (!IsAllowedOnTrack(objects[i]))
            {
                objects.RemoveAt(i);
            }
        }

        if (objects.Count == 0)
        {
            return null;
        }

        // Uniform pick among the allowed entries.
        selectedIndex = Random.Range(0, objects.Count);
        return objects[selectedIndex];
    }

    private void AddObjectToInfoSet(GameObject trackObject)
    {
        // Active counts rise here and fall in RemoveObjectFromInfoSet; an object with several
        // flags counts in each.
        TrackObjectProperties properties = trackObject.GetComponent<TrackObjectProperties>();
        if (properties != null)
        {
            infoset.Add(properties);
        }

        if (properties != null && properties.isAmbulance)
        {
            trackStatistics.numActiveAmbulanceCars++;
        }

        if (properties != null && properties.isVan)
        {
            trackStatistics.numActiveVans++;
        }

        if (properties != null && properties.isLong)
        {
            trackStatistics.numActiveLongVehicles++;
        }

        if (properties != null)
        {
            UpdateValueInStatisticsDictionary(trackStatistics.numCreatedObjectsByName, properties.GetName());
        }
        // Counted by tag even without TrackObjectProperties; by name only with it.
        UpdateValueInStatisticsDictionary(trackStatistics.numCreatedObjectsByTag, trackObject.tag);
    }

    private void RemoveObjectFromInfoSet(GameObject trackObject)
    {
        // Only active counts are reduced; created and passed counts stay cumulative.
        TrackObjectProperties properties = trackObject.GetComponent<TrackObjectProperties>();

        if (properties != null)
        {
            infoset.Remove(properties);
        }

        if (properties != null && properties.isAmbulance)
        {
            trackStatistics.numActiveAmbulanceCars--;
        }

        if (properties != null && properties.isVan)
        {
            trackStatistics.numActiveVans--;
        }

        if (properties != null && properties.isLong)
        {
            trackStatistics.numActiveLongVehicles--;
        }
    }

    /// <summary>
    /// Caps live vehicles at one ambulance, two vans and one long vehicle; objects without
    /// properties are always allowed.
    /// </summary>
    private bool IsAllowedOnTrack(GameObject trackObject)
    {
        TrackObjectProperties properties = trackObject.GetComponent<TrackObjectProperties>();

        if (properties != null && properties.isAmbulance && trackStatistics.numActiveAmbulanceCars >= 1)
        {
            return false;
        }

        if (properties != null && properties.isVan && trackStatistics.numActiveVans >= 2)
        {
            return false;
        }

        if (properties != null && properties.isLong && trackStatistics.numActiveLongVehicles >= 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Called once per object, guarded by WasPassed in UpdateTrafficObjects.
    /// </summary>
    private void AddObjectToPassedObjectsStatistics(ObjectInfo objectInfo)
    {
        TrackObjectProperties properties = objectInfo.Object.GetComponent<TrackObjectProperties>();

        if (properties != null)
        {
            UpdateValueInStatisticsDictionary(trackStatistics.numPassedObjectsByName, properties.GetName());
        }
        UpdateValueInStatisticsDictionary(trackStatistics.numPassedObjectByTag, objectInfo.Object.tag);
    }

    /// <summary>
    /// Increments an existing count or starts it at 1.
    /// </summary>
    private void UpdateValueInStatisticsDictionary(Dictionary<string, int> dictionary, string key)
    {
        if (dictionary.ContainsKey(key))
        {
            dictionary[key]++;
        }
        else
        {
            dictionary.Add(key, 1);
        }
    }

    /// <summary>
    /// Live counts of capped vehicle types plus cumulative created and passed counts, keyed by name
    /// and by tag.
    /// </summary>
    public class TrackStatistics
    {
        public int numActiveAmbulanceCars;
        public int numActiveVans;
        public int numActiveLongVehicles;

        public Dictionary<string, int> numCreatedObjectsByName = new Dictionary<string, int>();
        public Dictionary<string, int> numCreatedObjectsByTag = new Dictionary<string, int>();
        public Dictionary<string, int> numPassedObjectsByName = new Dictionary<string, int>();
        public Dictionary<string, int> numPassedObjectByTag = new Dictionary<string, int>();
    }

    /// <summary>
    /// Runtime countdown state for one spawn definition; counters go negative on the frame it
    /// fires.
    /// </summary>
    private class SpawnPointInstance
    {
        public TrafficSetupBase.SpawnPoint setupData;

        public float remainingDistanceToNextTrigger;
        public float remainingTimeToNextTrigger;
        public int numTimesTriggered;

        /// <summary>
        /// Set only for points spawned from a pattern; each flag says whether the matching value
        /// below replaces the definition's.
        /// </summary>
        public bool overridesSpeed;
        public float speed;
        public bool overridesLanePosition;
        public float lanePosition;
        public bool overrideRotation;
        public bool rotateObject;
    }

    /// <summary>
    /// Distance accumulates until the piece is recycled.
    /// </summary>
    private class EnvironmentObjectInfo
    {
        public GameObject Object { get; set; }
        public float Distance { get; set; }
    }

    /// <summary>
    /// Per-object movement state; Distance drives destruction, while WasPassed and SoundPlayed make
    /// their checks fire once.
    /// </summary>
    private class ObjectInfo
    {
        public GameObject Object { get; set; }
        public bool IsSpeedRelative { get; set; }
        public float Speed { get; set; }
        public float LastSpeed { get; set; }
        public float Distance { get; set; }
        public bool WasPassed { get; set; }
        public bool SoundPlayed { get; set; }
    }

    /*
    * Environment
    */

    private void StartEnvironmentSystem()
    {
        // No environment setup means no scenery at all, and preventObjectsOnTrack never changes.
        if (!currentEnvironmentSetup)
        {
            return;
        }

        string environmentName = string.Empty;
        int areaPassed, areaRemaining;
        bool isTransitionNode;

        // Prepare runs before the first piece is requested.
        currentEnvironmentSetup.Prepare();
        nextEnvironmentPiece = currentEnvironmentSetup.GetNextEnvironmentPiece(out environmentName, out areaPassed, out areaRemaining, out isTransitionNode);

        // Pre-creates ten inactive copies, of the first piece only; other pieces are created on
        // demand and recycled later.
        for (int i = 0; i < 10; i++)
        {
            GameObject pieceCopy = (GameObject)Instantiate(nextEnvironmentPiece, Vector3.zero, Quaternion.identity);
            pieceCopy.SetActive(false);
            // Instantiate appends "(Clone)", so the name is reset to let CreateEnvironmentPiece
            // match copies to the prefab by name.
            pieceCopy.name = nextEnvironmentPiece.name;

            environmentPool.Add(pieceCopy);
        }

        // Two large simulated steps of 1.5 s at driving speed place the first piece, move it back,
        // then place a second behind it, so the road is filled before play starts.
        currentEnvironmentSpeed = -1.0f * playerBehaviour.GetDrivingSpeed();
        float deltaTime = 0.1f * 15.0f;
        UpdateEnvironmentSystemObjects(deltaTime);
        UpdateEnvironmentSystemObjects(deltaTime);

        currentEnvironmentSpeed = -1.0f * playerBehaviour.GetCurrentSpeed();
    }

    void UpdateEnvironmentSystem()
    {
        if (!currentEnvironmentSetup)
        {
            return;
        }

        // Scenery moves opposite to the player's current speed.
        currentEnvironmentSpeed = -1.0f * currentPlayerSpeed;
        UpdateEnvironmentSystemObjects(deltaTime);
    }

    private void UpdateEnvironmentSystemObjects(float deltaTime)
    {
        Vector3 pieceCreationPosition = transform.position;

        bool createNewEnvironmentPiece = true;
        // On the very first call no renderer exists yet, so the piece is placed at the spawner.
        if (prevObjectRenderer != null)
        {
            // A piece is added once the gap allows it: previous far edge at z 40 plus next
            // half-length 10 is 50, below a spawner at z 60, so the new piece goes at z 50. At
            // most one piece is placed per call.
            if (prevObjectRenderer.bounds.max.z + nextObjectRenderer.bounds.extents.z < transform.position.z)
            {
                pieceCreationPosition.z = prevObjectRenderer.bounds.max.z + nextObjectRenderer.bounds.extents.z;
            }
            else
            {
                createNewEnvironmentPiece = false;
            }
        }

        if (createNewEnvironmentPiece)
        {
            GameObject newObject = CreateEnvironmentPiece(nextEnvironmentPiece, pieceCreationPosition, Quaternion.identity);
            newObject.transform.SetParent(trackObjectsContainer.transform);

            environmentObjects.Add(new EnvironmentObjectInfo()
            {
                Object = newObject,
                Distance = 0.0f
            });

            string environmentName = string.Empty;
            int areaPassed, areaRemaining;
            bool isTransitionNode;

            nextEnvironmentPiece = currentEnvironmentSetup.GetNextEnvironmentPiece(out environmentName, out areaPassed, out areaRemaining, out isTransitionNode);

            // The flag is set two pieces before an area ends and cleared on the first piece of a
            // new area that is not a transition node.
            if (areaPassed == 1 && !isTransitionNode)
            {
                if (preventObjectsOnTrack)
                {
                    preventObjectsOnTrack = false;
                }
            }
            else if (areaRemaining == 2)
            {
                preventObjectsOnTrack = true;
            }

            // Both pieces need a child named "Plane" with a Renderer.
            prevObjectRenderer = newObject.transform.FindChild("Plane").GetComponent<Renderer>();
            nextObjectRenderer = nextEnvironmentPiece.transform.FindChild("Plane").GetComponent<Renderer>();
        }

        // Backward loop so RemoveAt(i) skips nothing.
        for (int i = environmentObjects.Count - 1; i >= 0; i--)
        {
            Vector3 objectPosition = environmentObjects[i].Object.transform.position;

            objectPosition.z += currentEnvironmentSpeed * deltaTime;
            environmentObjects[i].Object.transform.position = objectPosition;
            environmentObjects[i].Distance += Mathf.Abs(currentEnvironmentSpeed) * deltaTime;

            if (environmentObjects[i].Distance > destructionDistance)
            {
                GameObject obj = environmentObjects[i].Object;
                environmentObjects.RemoveAt(i);

                // Deactivated and detached before pooling so it can be reused anywhere.
                obj.SetActive(false);
                obj.transform.SetParent(null);

                environmentPool.Add(obj);
            }
        }
    }

    private GameObject CreateEnvironmentPiece(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        // Reuses the newest pooled copy with a matching name; a reused piece keeps its old
        // rotation, as the rotation argument only applies to new instances.
        for (int i = environmentPool.Count - 1; i >= 0; i--)
        {
            if (environmentPool[i].name.Equals(prefab.name))
            {
                GameObject obj = environmentPool[i];
                environmentPool.RemoveAt(i);

                obj.SetActive(true);
                obj.transform.position = position;

                return obj;
            }
        }

        GameObject newPiece = (GameObject)Instantiate(prefab, position, rotation);
        // Named after the prefab so it can match later when it returns to the pool.
        newPiece.name = prefab.name;

        return newPiece;
    }

    #region Getter methods

    /// <summary>
    /// Returns the live object, so callers see later updates.
    /// </summary>
    public TrackStatistics GetTrackStatistics()
    {
        return trackStatistics;
    }

    public PlayerBehaviour GetPlayerBehaviour()
    {
        return playerBehaviour;
    }

    #endregion
}
