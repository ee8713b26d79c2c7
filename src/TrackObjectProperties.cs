/*
 * Holds the tags a track object is spawned with (name, spawn offset, type flags) and its knock-out
 * state. SetTrackControlSystem must be called before TriggerKnockOut, which then sets KNOCK_OUT
 * and passes this GameObject to that system.
 */
using UnityEngine;

public class TrackObjectProperties : MonoBehaviour
{
    public enum ObjectState
    {
        NORMAL,
        KNOCK_OUT,
        DEAD,
    }

    public string Name = string.Empty;
    public Vector3 spawnOffset = new Vector3(0f, 0f, 0f);

    public bool isPickup;
    public bool isVehicle;
    public bool isBarrier;
    public bool isVan;
    public bool isAmbulance;
    public bool isLong;
    public bool movesHorizontally;
    public bool isSpecialEventTrigger;

    private TrackControlSystem trackControlSystem;
    private ObjectState objectState;

    // Start is called before the first frame update
    void Start()
    {
        objectState = ObjectState.NORMAL;
    }

    public string GetName()
    {
        return Name;
    }

    public void SetTrackControlSystem(TrackControlSystem _trackControlSystem)
    {
        trackControlSystem = _trackControlSystem;
    }

    public TrackControlSystem GetTrackControlSystem()
    {
        return trackControlSystem;
    }

    /// <summary>
    /// The knocker argument is not read. Without a TrackControlSystem set, the call throws after
    /// the state has already changed.
    /// </summary>
    public void TriggerKnockOut(GameObject knocker)
    {
        objectState = ObjectState.KNOCK_OUT;
        trackControlSystem.KnockOutObject(this.gameObject);
    }
    
    public ObjectState GetState()
    {
        return objectState;
    }
}
