/*
 * Keeps exactly one of three movement components enabled (lane, free or jetpack) and cycles among
 * them on a two-finger corner gesture. Start infers the current scheme from whichever component is
 * already enabled. Update advances state 0 to 1 to 2 and back to 0, and HandleComponents then sets
 * the enabled flags to match.
 */
using UnityEngine;

public class PlayerControlSchemeChanger : MonoBehaviour
{
	private PlayerLaneUpDown playerLaneComponent;
	private PlayerFreeMove playerFreeMoveComponent;
	private PlayerJetpackMove playerJetpackMoveComponent;

	private int state;

	// Use this for initialization
	void Start()
	{
		playerLaneComponent = GetComponent<PlayerLaneUpDown>();
		playerFreeMoveComponent = GetComponent<PlayerFreeMove>();
		playerJetpackMoveComponent = GetComponent<PlayerJetpackMove>();

		if( playerLaneComponent.enabled == true )
		{
			state = 0;
		}
		else if( playerFreeMoveComponent.enabled == true )
		{
			state = 1;
		}
		else
		{
			// If neither the lane nor the free-move component is enabled, the jetpack scheme is
			// chosen.
			state = 2;
		}
		HandleComponents( state );
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Input.touchCount > 1 )
		{
			// The gesture needs one finger within 300 pixels of the left and top edges and the
			// other within 300 of the right and bottom edges, in either order.
			Touch touch1 = Input.touches[ 0 ];
			Touch touch2 = Input.touches[ 1 ];

			// switch once per two-finger touch, as a finger comes down
			if( ( touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began ) && ( ( touch1.position.x < 300 && ( Screen.currentResolution.height - touch1.position.y < 300 && ( Screen.currentResolution.width - touch2.position.x < 300 && touch2.position.y < 300 ) ) ) || ( touch2.position.x < 300 && ( Screen.currentResolution.height - touch2.position.y < 300 && ( Screen.currentResolution.width - touch1.position.x < 300 && touch1.position.y < 300 ) ) ) ) )
			{
				++state;
				if( state == 3 )
				{
					state = 0;
				}
				HandleComponents( state );
			}
		}
	}

	void HandleComponents( int state )
	{
		playerLaneComponent.enabled = ( state == 0 );
		playerFreeMoveComponent.enabled = ( state == 1 );
		playerJetpackMoveComponent.enabled = ( state == 2 );
	}
}
