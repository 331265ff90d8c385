/*
 * Shows tutorial notifications for the jet intro. Start launches a coroutine that polls public
 * flags every frame. Once PrivateJet sets findLifeRaft, the coroutine waits four seconds, posts a
 * ten-second notification about reaching a life raft, and ends.
 */
using UnityEngine;
using System.Collections;
using Prinelix.Events;
using Prinelix;
using Prinelix.Utilities.UGUI;

public class PrivateJetTutorial : Singleton<PrivateJetTutorial>
{
    [SerializeField]
    private GameObject _player;
    [SerializeField]
    private GameObject _lighterPrefab;

    [SerializeField]
    private Transform craftingTutorialPos;
    [SerializeField]
    private GameObject craftingTutorialBarrier;

    /// <summary>
    /// These flags are public for other scripts; of them, only findLifeRaft is read in this class.
    /// </summary>
    [HideInInspector]
    public bool craftedDrink, craftTutorialComplete;
    [HideInInspector]
    public bool drinkLit, lighterSelected;
    [HideInInspector]
    public bool findLifeRaft;

    // Information Checks
    bool notified0;
    bool notified1;
    bool notified2;
    bool notified3;
    bool notified4;
    bool notified5;
    bool notified6;
    bool notified7;
    bool notified8;
    private bool _seenTutorialItems;

    private InteractiveObject_LIGHTER tutorialLighter;

    private void Start()
    {
        // Falls back to finding the object tagged Player when none was assigned in the inspector.
        if (!_player)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }

        StartCoroutine(TutorialInstruction());
    }

    private IEnumerator TutorialInstruction()
    {
        while (true)
        {
            // notified8 is set before the wait, so the flag check cannot fire a second time while
            // the delay runs.
            if (findLifeRaft && !notified8)
            {
                notified8 = true;
                yield return new WaitForSeconds(4);
                // FormatColor wraps the words Life Raft in the given hex colour. The final
                // argument 10 is passed to NewNotification.
                Singleton<NotificationSystem>.Instance.NewNotification("Get to a " + "Life Raft".FormatColor("FFE400") + " on the surface.", 10);
                // Breaking out ends the coroutine, so the raft notice appears only once per scene.
                break;
            }

            yield return 0;
        }
    }
}
