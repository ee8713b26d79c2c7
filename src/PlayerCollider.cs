/*
 * Collects the player's trigger enter and exit events into per-frame lists, and ProcessColliders
 * acts on them. It handles pickups, ramp and special-event triggers, and obstacle hits that either
 * kill the player or knock the vehicle away under shield or boost. The Unity trigger callbacks
 * only queue objects, and LateUpdate empties both lists each frame, so anything queued is lost
 * unless ProcessColliders runs before that. An invincibility timer, set at start and by
 * SetInvincible, gates the damaging hits.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerCollider : MonoBehaviour {
	public bool enableCollisions = false;
	public GameObject explosionObject = null;
	public GameObject watermelonExplosionObject = null;
	public float startUpDisabledTime = 0.0f;
	public GameObject knockAnimationObject = null;
	public GameObject knockVisualEffect = null;

	[HideInInspector]
	public bool forceDisableCollisionsForDebug = false;

	/// <summary>
	/// These are the objects touched this frame, each stored at most once per list.
	/// </summary>
	private List<GameObject> activeOnEnterColliders = new List<GameObject>();
	private List<GameObject> activeOnExitColliders = new List<GameObject>();
	float counter = 0.0f;
	/// <summary>
	/// This starts true. Start clears it at once when startUpDisabledTime is zero; otherwise Update
	/// clears it when counter passes invincibleTimer.
	/// </summary>
	bool invincible = true;
	float invincibleTimer;
	PlayerBehaviour playerBehaviour = null; 
	GameObject cameraObject = null;
	CameraShakeEffect cameraShake = null;

	// Use this for initialization
	void Start () {
		invincibleTimer = startUpDisabledTime;
		if( startUpDisabledTime == 0.0f ) {
			invincible = false;
		}
		playerBehaviour = GetComponent<PlayerBehaviour>();
		// The camera's root object is used, so CameraShakeEffect must sit on the root of the
		// object tagged MainCamera.
		cameraObject = GameObject.FindWithTag("MainCamera").transform.root.gameObject;
		cameraShake = cameraObject.GetComponent<CameraShakeEffect>();
	}
	
	// Update is called once per frame
	void Update () {
		if( invincible == true ) {
			counter += Time.deltaTime;
			// For example, a startUpDisabledTime of 2 ignores damaging hits for the first two
			// seconds. SetInvincible(float.PositiveInfinity) never expires, because counter cannot
			// exceed infinity.
			if( counter > invincibleTimer ) {
				invincible = false;
			}
		}
	}

	private void LateUpdate() {
		activeOnEnterColliders.Clear();
		activeOnExitColliders.Clear();
	}

	void OnTriggerEnter( Collider other ) {
		GameObject collisionObject = null;

		if( playerBehaviour.IsPlayerDead() == true ) {
			return;
		}

		// An untagged collider is treated as part of a larger object, so its hierarchy root stands
		// in for it; a tagged collider is used as it is.
		if( other.gameObject.CompareTag("Untagged") ){
			collisionObject = other.gameObject.transform.root.gameObject;
		} else {
			collisionObject = other.gameObject;			
		}

		// Several colliders under one root can fire in the same frame; this check keeps a single
		// entry, so the handler runs once per object.
		if(activeOnEnterColliders.Contains(collisionObject)) {
			return;
		}

		// Ramp objects go to the front of the list, so they are handled before other objects
		// queued in the same frame, for example before the VehicleWithRamp check reads
		// IsOnRampOrInJump.
		if(collisionObject.CompareTag("RampStartObject") || collisionObject.CompareTag( "RampEndObject" ) || collisionObject.CompareTag("RampTrigger")) {
			activeOnEnterColliders.Insert(0, collisionObject);
		} else {
			activeOnEnterColliders.Add(collisionObject);
		}
	}

	void HandleOnEnterCollider ( GameObject collisionObject ) {
		if( collisionObject.CompareTag("Battery") ) {
			if( playerBehaviour.IsPlayerWatermelon() == false ) {
				Animator anim = collisionObject.GetComponent<Animator>();
				// A disabled Animator marks an uncollected pickup. The first touch enables it, so
				// later touches do nothing.
				if( anim.enabled == false ) {
					playerBehaviour.BatteryPickedUp();
					anim.enabled = true;
				}
			}
		}

		if( collisionObject.CompareTag("Shield") ) {
			if( playerBehaviour.IsPlayerWatermelon() == false ) {
				Animator anim = collisionObject.gameObject.GetComponent<Animator>();
				if( anim.enabled == false ) {
					playerBehaviour.ShieldPickedUp();
					anim.enabled = true;
				}
			}
		}

		// Boost has no such check, so BoostPickedUp runs on every entry.
		if( collisionObject.CompareTag("Boost") ) {
			if( playerBehaviour.IsPlayerWatermelon() == false ) {
				playerBehaviour.BoostPickedUp();
				Animator anim = collisionObject.gameObject.GetComponent<Animator>();
				if( anim != null ) {
					anim.enabled = true;
				}
			}
		}

		// Breakable obstacles ignore invincibility and the shield. They always shake the camera,
		// lock controls for 0.75 seconds and get destroyed.
		if( collisionObject.CompareTag("BreakableObstacle") && enableCollisions == true && forceDisableCollisionsForDebug == false ) {
			cameraShake.StartShake( 0.75f, 0.25f, false );
			playerBehaviour.LockControls(0.75f, true, true, false);
			ExplosionObject explosion = collisionObject.GetComponent<ExplosionObject>();
			if( explosion != null ) {
				explosion.TriggerExplosion();
			}
			playerBehaviour.ObjectDestroyed(collisionObject);
		}

		if( collisionObject.CompareTag("MinorObstacle") && invincible == false && enableCollisions == true && forceDisableCollisionsForDebug == false ) {
			cameraShake.StartShake( 0.75f, 0.25f, false );
			playerBehaviour.LockControls(0.75f, true, true, false);
		}

		if(   collisionObject.CompareTag("Vehicle") 
		   || collisionObject.CompareTag("Obstacle") 
		   || ( collisionObject.CompareTag("VehicleWithRamp") && playerBehaviour.IsOnRampOrInJump() == false ) 
		   ) {	

			// A hit counts only when the object has no TrackObjectProperties or its state is
			// NORMAL, so an object already knocked out passes harmlessly.
			bool validHit = true;
			TrackObjectProperties properties = collisionObject.GetComponent<TrackObjectProperties>();
			if( properties != null ) {
				TrackObjectProperties.ObjectState state = properties.GetState();
				if( state != TrackObjectProperties.ObjectState.NORMAL ) {
					validHit = false;
				}
			}

			if( invincible == false && enableCollisions == true && forceDisableCollisionsForDebug == false ) {
				if( validHit == true && playerBehaviour != null ) {
					if( playerBehaviour.IsShieldActive() || playerBehaviour.IsBoostActive() ) {
						// behaviour if shield active, destroying car
						cameraShake.StartShake( 0.2f, 0.45f, true );
						// Boost protects without using up the shield; only a hit taken with the
						// shield alone removes it.
						if( playerBehaviour.IsBoostActive() == false ) {
							playerBehaviour.RemoveShield();
						}

						// The knock effect needs TrackObjectProperties. Without it the player is
						// still protected, but the object is neither animated nor reported as
						// knocked.
						if( properties != null ) {
							Instantiate( knockVisualEffect, collisionObject.transform.position, knockVisualEffect.transform.rotation );
                            GameObject prefab = (GameObject)Instantiate( knockAnimationObject, collisionObject.transform.position, Quaternion.identity );
                            Transform wrapper = prefab.transform.Find( "knocked_vehicle" );
                            if( wrapper != null && wrapper.gameObject != null ) {
                                Transform offset = wrapper.Find("knocked_vehicle_cube");
                                if( offset != null ) {
                                    // Reparenting the vehicle under the spawned prefab's cube lets
                                    // the chosen knock animation carry it along.
                                    collisionObject.transform.SetParent(offset);

                                    Animator anim = wrapper.GetComponent<Animator>();
                                    if( anim != null ) {
                                        // Range(0, 3) with ints returns 0 to 2, so animationNumber
                                        // is 1, 2 or 3 and exactly one knock flag is true.
                                        int animationNumber = UnityEngine.Random.Range(0, 3) + 1;
                                        anim.SetBool("knock1", animationNumber == 1 );
                                        anim.SetBool("knock2", animationNumber == 2 );
                                        anim.SetBool("knock3", animationNumber == 3 );
                                    }
                                }
                            }

							playerBehaviour.ObjectKnocked( collisionObject );
							properties.TriggerKnockOut(collisionObject);
						}
					} else {
						// behaviour if shield not present, killing player
						cameraShake.StartShake( 0.75f, 0.55f, true );
						playerBehaviour.SetDead( explosionObject, watermelonExplosionObject );
					}

				}
			} 
		}

		if( collisionObject.CompareTag("RampStartObject") ) {
			playerBehaviour.OnRamp(collisionObject);
		}

		if( collisionObject.CompareTag("RampEndObject") ) {
			playerBehaviour.TryExecuteSmallRampJump();
		}

		if( collisionObject.CompareTag("RampTrigger") ) {
			DriveableRamp ramp = collisionObject.GetComponent<DriveableRamp>();
			if( ramp != null ) {
				if( ramp.IsEndOfRamp() == false ) {
					playerBehaviour.TriggerRampEvent(ramp);
				}
			}
		}

		if( collisionObject.CompareTag("SpecialEventTrigger") ) {
			SpecialEventTrigger trigger = collisionObject.GetComponent<SpecialEventTrigger>();
			if( trigger != null ) {
				if( trigger.eventType == SpecialEventTrigger.EventType.FREE_SPEED ) {
					playerBehaviour.FreeSpeed();
				} else if( trigger.eventType == SpecialEventTrigger.EventType.LIMIT_SPEED ) {
					playerBehaviour.LimitSpeed();
				} else if( trigger.eventType == SpecialEventTrigger.EventType.LEVEL_END ) {
					playerBehaviour.SetLevelComplete();
					// Once the level is complete, the player cannot be hurt again, because the
					// timer never runs out.
					SetInvincible( float.PositiveInfinity );
				}
			}
		}
	}
	
	void OnTriggerExit( Collider other ) {
		GameObject collisionObject = null;

		if( playerBehaviour.IsPlayerDead() == true ) {
			return;
		}

		if( other.gameObject.CompareTag("Untagged") ){
			collisionObject = other.gameObject.transform.root.gameObject;
		} else {
			collisionObject = other.gameObject;			
		}

		// This is the same de-duplication and ramp-first ordering as on enter, applied to the exit
		// list.
		if(activeOnExitColliders.Contains(collisionObject)) {
			return;
		}

		if(collisionObject.CompareTag("RampStartObject") || collisionObject.CompareTag( "RampEndObject" ) || collisionObject.CompareTag("RampTrigger")) {
			activeOnExitColliders.Insert(0, collisionObject);
		} else {
			activeOnExitColliders.Add(collisionObject);
		}
	}

	void HandleOnExitCollider ( GameObject collisionObject ) {
		if( collisionObject.CompareTag("RampTrigger") ) {
			DriveableRamp ramp = collisionObject.GetComponent<DriveableRamp>();
			if( ramp != null ) {
				// Ramp triggers act on entry unless they mark the end of a ramp; end-of-ramp
				// triggers act when the player leaves them instead.
				if( ramp.IsEndOfRamp() == true ) {
					playerBehaviour.TriggerRampEvent(ramp);
				}
			}
		}
	}

	/// <summary>
	/// Exits are handled before enters. The lists are only read here and are emptied in LateUpdate.
	/// </summary>
	public void ProcessColliders() {
		foreach(GameObject c in activeOnExitColliders) {
			HandleOnExitCollider(c);
		}

		foreach(GameObject c in activeOnEnterColliders) {
			HandleOnEnterCollider(c);
		}
	}

	public void SetInvincible( float time ) {
		// Resetting counter makes the new duration count from this moment, not from when the
		// previous invincibility began.
		counter = 0.0f;
		invincibleTimer = time;
		invincible = true;
	}
}
