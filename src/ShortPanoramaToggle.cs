/*
 * Toggles the timer between a 3-second and a 15-second total duration.
 */
using UnityEngine;

public class ShortPanoramaToggle : MonoBehaviour {

	
	public Timer timer;
	
	public void ToggleShort()
	{
		if(timer.totalTime > 4)
		{
			timer.totalTime = 3;
			timer.timeLeft = 3;
		}
		else
		{
			timer.totalTime = 15;
		}
	}
}
