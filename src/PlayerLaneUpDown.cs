/*
 * Moves the player between the z values in tracks using vertical swipes, and starts a jump on a
 * double tap. Input is read only while no jump is running. Each frame the current track's z is
 * written and, during a jump, a state machine raises y, holds it at the peak, then lowers it, with
 * a tilt at the start that is undone at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerLaneUpDown : MonoBehaviour
{
	public List<float> tracks;
    private enum JumpState 
    {
        OFF,
        START_JUMP,
        RAISING,
        PEAK,
        FALLING,
        JUMP_DONE
    }
	/// <summary>
	/// -1 means the track list was empty at Start, so z is never overwritten.
	/// </summary>
	private int playerTrack = -1;

    private JumpState jumpState = JumpState.OFF;

    private float jumpTime = 0.0f;
    private float startYcoordinate = 0.0f;
    public float heightChangeSpeed = 2.0f;
    public float maxHeight = 2.0f;
    private float heightOffset = 0.0f;
    public float peakLength = 1.0f;

    private Vector2 touchOrigin = -Vector2.one;

	private int tapCount;
	private float tapTimeDelta = 0.3f;
	/// <summary>
	/// This counts down the seconds left for a second tap. Starting at -1 makes the first tap open
	/// a new window.
	/// </summary>
	private float tapTimeWindow = -1;

	private float touchDuration;
    
    void Start()
	{
		if ( tracks.Count > 0 )
		{
			playerTrack = 0;
		}
    }

	void Update()
	{
		// touch detection
        int horizMove = 0;
        int vertMove = 0;
        // the double tap window runs out in real time, tapped or not
        tapTimeWindow -= Time.deltaTime;
        
        if( jumpState == JumpState.OFF )
        {
            if (Input.touchCount > 0)
            {
				// touchDuration grows only while a touch exists and resets on frames with no
				// touch, so a tap is a touch that ends within 0.1 s.
				touchDuration += Time.deltaTime;

                Touch touch = Input.touches[0];

                if (touch.phase == TouchPhase.Began)
                {
                    touchOrigin = touch.position;
                }
                else if (touch.phase == TouchPhase.Ended && touchDuration < 0.1f && touch.deltaPosition.magnitude < 1.0f)
                {   // a tap or a swipe with the demands for being a tap is both swipe and tap (this is why first checking for taps is important)
                    // not much of a movement in finger position -> let's treat this as a tap

					if( tapTimeWindow <= 0 )
					{
						tapCount = 0;
					}
					
					// For example, a first tap sets tapCount to 1 and opens a 0.3 s window; a
					// second tap within that window raises it to 2 and starts the jump.
					if( tapTimeWindow > 0 )
					{
						++tapCount;
						if( tapCount == 2 )
						{
                            jumpState = JumpState.START_JUMP;
							tapCount = 0;
						}							
					}
					else
					{
						tapCount = 1;
						tapTimeWindow = tapTimeDelta;
					}
                }
                else if (touch.phase == TouchPhase.Ended && touchOrigin.x >= 0)
                {
                    Vector2 touchEnd = touch.position;

                    float x = touchEnd.x - touchOrigin.x;
                    float y = touchEnd.y - touchOrigin.y;
                    // Clearing x marks the origin as used, so an Ended phase without a new Began
                    // is not read as a swipe.
                    touchOrigin.x = -1;

                    // The larger axis wins, and a tie counts as vertical, so a (10, 10) swipe
                    // moves up.
                    if (Mathf.Abs(x) > Mathf.Abs(y))
                    {
                        horizMove = x > 0 ? 1 : -1;
                    }
                    else
                    {
                        vertMove = y > 0 ? 1 : -1;
                    }
                }
            }
            else
            {   // not touching -> clear touch duration
                touchDuration = 0.0f;
            }

            // Swiping up moves to a lower track index and swiping down to a higher one, clamped to
            // the list's bounds.
            if (vertMove == 1)
            {
                if (playerTrack > 0)
                    --playerTrack;
            }

            if (vertMove == -1)
            {
                if (playerTrack < tracks.Count - 1)
                    ++playerTrack;
            }
        }

        Vector3 pos = transform.position;
		if ( playerTrack >= 0 ) 
		{
			pos.z = tracks[ playerTrack ];
		}

        if (jumpState != JumpState.OFF)
        {
            switch (jumpState)
            {
                case JumpState.START_JUMP:
                    // The start frame records the base y and tilts the object by -30 degrees
                    // around x, leaving pos.y unchanged.
                    startYcoordinate = transform.position.y;
                    jumpState = JumpState.RAISING;
                    transform.Rotate(-30, 0, 0);
                    break;
                case JumpState.RAISING:
                    heightOffset += heightChangeSpeed * Time.deltaTime;
                    // For example, with heightChangeSpeed 2 and maxHeight 2 the rise takes about 1
                    // s and ends clamped exactly at maxHeight.
                    if (heightOffset >= maxHeight)
                    {
                        heightOffset = maxHeight;
                        jumpTime = 0;
                        jumpState = JumpState.PEAK;
                    }

                    pos.y = startYcoordinate + heightOffset;

                    break;
                case JumpState.PEAK:
                    // Peak frames keep pos.y as read from the transform, which still holds the
                    // height set by the last rising frame.
                    jumpTime += Time.deltaTime;
                    if (jumpTime >= peakLength)
                    {
                        jumpState = JumpState.FALLING;
                    }
                    break;
                case JumpState.FALLING:
                    heightOffset -= heightChangeSpeed * Time.deltaTime;
                    if (heightOffset <= 0)
                    {
                        heightOffset = 0;
                        jumpState = JumpState.OFF;
                        // Undoes the START_JUMP tilt; returning to OFF lets swipes and taps be
                        // read again.
                        transform.Rotate(30, 0, 0);
                    }
                    pos.y = startYcoordinate + heightOffset;
                    break;
            }
        }
		
		transform.position = pos;
	}
}
