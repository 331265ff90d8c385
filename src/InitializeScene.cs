/*
 * Sets up the scene on Start according to Game.State. The main menu and resumed games pause the
 * game clock, while a new game spawns the raft, places the player on it and shows a delayed
 * tutorial hint.
 */
using System.Collections;
using System.Collections.Generic;

using Prinelix;
using Prinelix.Utilities.UGUI;
using Prinelix.World_Map.World_Generation;

using UnityEngine;

public class InitializeScene : MonoBehaviour
{
    [SerializeField]
    private GameObject _raftPrefab = null;
    [SerializeField]
    private WeatherEvent _startingWeatherEvent = null;

    private void Start()
    {
        if(Game.State == GameState.MAIN_MENU)
        {
            Singleton<GameTime>.Instance.MilitaryTime_NoEvents = 20;
            Singleton<GameTime>.Instance.Paused = true;
        }
        else if(Game.State == GameState.NEW_GAME)
        {
            // Example: the raft lands at (60, 0.2, -60) with no rotation, so the player is moved
            // to (60, 0.4, -60).
            GameObject raft = (GameObject)Instantiate(_raftPrefab, new Vector3(60f, 0.2f, -60f), Quaternion.identity);

            Singleton<PlayerMovement>.Instance.transform.position = raft.transform.position + new Vector3(0f, 0.2f, 0f);

            Singleton<GameTime>.Instance.MilitaryTime_NoEvents = 11;

            StartCoroutine(PaddleTutorial());
        }
        else if(Game.State == GameState.RESUME_GAME)
        {
            Singleton<GameTime>.Instance.MilitaryTime_NoEvents = 11;
            Singleton<GameTime>.Instance.Paused = true;
            // Only a resumed game changes the active terrain's heightmap pixel error.
            Terrain.activeTerrain.heightmapPixelError = 25;
        }
    }

    private IEnumerator PaddleTutorial()
    {
        // The hint appears five seconds after a new game starts, and its text is built from the
        // current key bindings.
        yield return new WaitForSeconds(5f);
        Singleton<NotificationSystem>.Instance.NewNotification("Hold " + UGUITools.FormatColor(Options.InputSettings.KEYS_USE, "FFE400") + " while looking at the " + UGUITools.FormatColor("Life Raft", "FFE400") + " to begin using it.\nHold " + UGUITools.FormatColor(Options.InputSettings.KEYS_FORWARD, "FFE400") + " to move forward in the direction you're facing.", 14);
    }
}
