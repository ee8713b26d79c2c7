/*
 * Drives a track vehicle each frame: an optional sine sway around its starting x and a one-time
 * delayed item drop, whose spawned object is registered with the TrackControlSystem. At Start it
 * can also ask the player to flash lights. Update does nothing once the attached
 * TrackObjectProperties leaves NORMAL, and runs unconditionally if that component is absent.
 */
using UnityEngine;

public class VehicleBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class SideMovementSettings
    {
        public bool applySideMovement;
        public float maxOffset;
    }
    public SideMovementSettings sideMovement = new SideMovementSettings();

    [System.Serializable]
    public class ItemDropSettings
    {
        public bool dropItem;
        public GameObject item;
        public float dropTime;
        public Vector3 dropOffset;
    }
    public ItemDropSettings itemDrop = new ItemDropSettings();

    [System.Serializable]
    public class FlashingLightsSettings
    {
        public bool triggerFlashingLights;
        public float duration = 5f;
    }
    public FlashingLightsSettings flashingLights = new FlashingLightsSettings();

    float startX;
    float timer;
    /// <summary>
    /// Ensures the item drops only once. The drop fires when timer strictly exceeds dropTime, so a
    /// dropTime of 0 drops on the first Update with a nonzero deltaTime.
    /// </summary>
    bool itemDropped;

    TrackObjectProperties trackObjectProperties;

    // Start is called before the first frame update
    void Start()
    {
        // Captured once so the sway oscillates around the spawn x rather than drifting.
        startX = transform.position.x;
        timer = 0f;
        itemDropped = false;

        trackObjectProperties = GetComponent<TrackObjectProperties>();

        // Fires only if the TrackControlSystem was assigned before this Start ran; it is not
        // retried later.
        if (flashingLights.triggerFlashingLights && trackObjectProperties != null && trackObjectProperties.GetTrackControlSystem() != null)
        {
            trackObjectProperties.GetTrackControlSystem().GetPlayerBehaviour().TriggerFlashingLights(flashingLights.duration);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (trackObjectProperties == null || trackObjectProperties.GetState() == TrackObjectProperties.ObjectState.NORMAL)
        {
            //Increment the total timer
            timer += Time.deltaTime;

            //Are we applying a side movement
            if (sideMovement.applySideMovement)
            {
                // Uses the real-time clock, not timer, so every vehicle sways in the same phase,
                // regardless of timeScale, with a period of about 6.28 seconds. With maxOffset 2,
                // x stays between startX-2 and startX+2.
                float xOffset = Mathf.Sin(Time.realtimeSinceStartup) * sideMovement.maxOffset;
                Vector3 newPos = transform.position;
                newPos.x = startX + xOffset;
                transform.position = newPos;
            }

            //Are we dropping an item
            if (itemDrop.dropItem && !itemDropped && timer > itemDrop.dropTime)
            {
                //Set that it has been dropped
                itemDropped = true;

                //Spawn the item at this position
                GameObject spawnedObject = (GameObject)Instantiate(itemDrop.item, Vector3.zero, Quaternion.identity);

                //Place the object into the world and track it
                Vector3 newPos = transform.position;
                newPos = newPos + itemDrop.dropOffset;
                spawnedObject.transform.position = newPos;

                //Register track object
                if (trackObjectProperties != null && trackObjectProperties.GetTrackControlSystem() != null)
                    trackObjectProperties.GetTrackControlSystem().RegisterTrackObject(spawnedObject, 0f);
            }
        }
    }
}
