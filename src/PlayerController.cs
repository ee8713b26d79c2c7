/*
 * Turns UI button flags into PlayerBehaviour moves each frame while controls are enabled. Up and
 * down repeat every frame until their flag is cleared, while a jump request fires once.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
	private PlayerBehaviour playerBehaviour;

	bool buttonUpPressed, buttonDownPressed, buttonJumpPressed;

	// Use this for initialization
	void Start () {
		playerBehaviour = gameObject.GetComponent<PlayerBehaviour>();
	}
	
	// Update is called once per frame
	void Update () {
		if( playerBehaviour.ControlsEnabled() ) {
			if( buttonUpPressed ) {
				playerBehaviour.TryMoveUp();
			}

			if( buttonDownPressed ) {
				playerBehaviour.TryMoveDown();
			}

			if( buttonJumpPressed ) {
				playerBehaviour.TryJump();
				// The flag is cleared only after use, so a jump requested while controls are
				// locked waits and fires once they return.
				buttonJumpPressed = false;
			}
		}
	}

	public void TryExecuteJump() {
		buttonJumpPressed = true;
	}

	public void SetButtonUpPressedFlag() {
		buttonUpPressed = true;
	}
	
	public void ClearButtonUpPressedFlag() {
		buttonUpPressed = false;
	}

	public void SetButtonDownPressedFlag() {
		buttonDownPressed = true;
	}
	
	public void ClearButtonDownPressedFlag() {
		buttonDownPressed = false;
	}
}
