/*
 * Tags a trigger volume with the speed or level-end event that PlayerCollider applies.
 */
using UnityEngine;

public class SpecialEventTrigger : MonoBehaviour {

	public enum EventType { LIMIT_SPEED, FREE_SPEED, LEVEL_END };
	public EventType eventType = EventType.LIMIT_SPEED;
}
