/*
 * Draws a slider that sets Time.timeScale between 0.02 and 1 on every GUI call.
 */
using UnityEngine;

public class RainGUI : MonoBehaviour 
{
	void Start () 
    {
	
	}

    private float currentTime = 1.0f;

    private void OnGUI()
    {
        GUI.Label(new Rect(15, 30, 120, 35), "Time");
        currentTime = GUI.HorizontalSlider(new Rect(50, 37, 120, 15), currentTime, 0.02f, 1f);
        // Written on every OnGUI event, overriding timeScale changes from elsewhere.
        Time.timeScale = currentTime;
    }
}
