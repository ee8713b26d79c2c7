/*
 * Keeps this object attached to the player object each frame, either as a shadow or as a holder
 * for the shield icon and boost sphere, and hides it when the player is dead. Instances that are
 * not the watermelon version are also hidden while the player is a watermelon. Non-shadow
 * instances sit at a fixed offset from the player and copy its roll. They also show the shield
 * countdown and the boost sphere from PlayerBehaviour state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerConnector : MonoBehaviour {
	public GameObject playerObject = null;
	public bool isShadow = false;
	public bool isBoostBall = false;
	public bool isWatermelon = false;

	GameObject shieldIcon = null;
	Text shieldText = null;
	GameObject boostSphere = null;
	PlayerBehaviour playerBehaviour = null;

	/// <summary>
	/// This is the fixed offset that places non-shadow instances above and slightly behind the
	/// player.
	/// </summary>
	Vector3 initialPosition = new Vector3(0.0f, .516999f, -0.30999994f );
	Vector3 stateOffset = new Vector3( 0.0f, 0.0f, 0.0f );

	// Use this for initialization
	void Start () {
		playerBehaviour = playerObject.GetComponent<PlayerBehaviour>();
		Transform shield = gameObject.transform.FindChild("animated_shield_icon");
		if( shield != null ) {
			shieldIcon = shield.gameObject;
			Transform text = shield.FindChild("Shield_pop").FindChild("shield_timer_canvas").FindChild("shield_timer_text");
			if( text != null ) {
				shieldText = text.GetComponent<Text>();
			}
		}
		if( isBoostBall == true ) {
			Transform sphere = gameObject.transform.FindChild("Sphere");
			if( sphere != null ) {
				boostSphere = sphere.gameObject;
				boostSphere.SetActive(false);
			}
		}

		if( isWatermelon == true ) {
			// Watermelon instances start hidden. An inactive object gets no Update, so it has to
			// be reactivated from elsewhere, and so does any instance this Update hides.
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if( playerObject != null ) {
			// && binds tighter than ||, so this reads: dead, or (player is a watermelon and this
			// is not a watermelon instance).
			if( playerBehaviour.IsPlayerDead() == true || playerBehaviour.IsPlayerWatermelon() == true && isWatermelon == false ) {
				if( gameObject.activeSelf ) {
					gameObject.SetActive(false);
				}
			} else {
				Vector3 position = playerObject.transform.position;

				if( isShadow == true ) {
					// A shadow keeps its own height and follows only the player's x and z.
					position.y = transform.position.y;
					transform.position = position;
				} else {
					Vector3 rotation = playerObject.transform.eulerAngles;
					stateOffset = Vector3.zero;
					if( playerBehaviour.IsOnRampOrInJump() == true ) {
						// On a ramp or in a jump, z shifts by sin(pitch) times 0.85. For example,
						// a 30 degree pitch gives 0.425.
						stateOffset.z = Mathf.Sin(rotation.x * Mathf.Deg2Rad) * .85f;
					}

					position += initialPosition + stateOffset;
					transform.position = position;

					Vector3 newRotation = transform.eulerAngles;
					newRotation.z = rotation.z;
					transform.eulerAngles = newRotation;

					if( shieldIcon != null && playerBehaviour != null ) {
						bool show = playerBehaviour.IsShieldActive();
						shieldIcon.SetActive( show );
						if( show == true ) {
							// Ceil rounds up, so 2.1 seconds left shows "3", and the display only
							// reaches 0 when no time remains.
							string displayNumber = Mathf.Ceil( playerBehaviour.GetRemainingShieldTime() ).ToString("0");
							shieldText.text = displayNumber;
						}
					}

					if( boostSphere != null && playerBehaviour != null ) {
						boostSphere.SetActive( playerBehaviour.IsBoostActive() );
					}
				}
			}
		}
	}
}
