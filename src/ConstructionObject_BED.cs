/*
 * Offers the player a three-button dialogue to sleep, save or cancel, and runs the sleep itself.
 * Interact calls ShowDialogue to freeze menus, camera, movement and input and to free the cursor,
 * and each button path calls HideDialogue to undo that. Accepting starts the Sleep coroutine only
 * when the bed is above -0.5 on y and more than four game hours have passed since the last sleep.
 * The last sleep time is static, so one cooldown covers every bed, and Save and Load persist it.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;
using MovementEffects;

public class ConstructionObject_BED : ConstructionObject
{
	private const float SLEEP_TIME = 9f;
	private const float MINIMUM_HOURS_BETWEEN_SLEEP = 4f;

	/// <summary>
	/// Shared by all beds. Sleep sets it once the clock has been advanced, and Load overwrites it
	/// when a saved value exists.
	/// </summary>
	private static System.DateTime _LastTimeSlept;

	/// <summary>
	/// Blocks a second dialogue or an overlapping coroutine while asleep, and is cleared only after
	/// the fade-in ends.
	/// </summary>
	private bool _isSleeping = false;

    /// <summary>
    /// Cursor state captured by ShowDialogue so HideDialogue can put it back.
    /// </summary>
    CursorLockMode _cursorLockMode;
    bool _cursorVisible;

	protected override void Start()
	{
		base.Start();

        // Backdates the last sleep by the minimum gap so the player can sleep right away when no
        // sleep time is known yet.
        if (_LastTimeSlept == default(System.DateTime))
        {
            _LastTimeSlept = GameTime.Now.RemoveHours(MINIMUM_HOURS_BETWEEN_SLEEP);
        }
	}

	public override bool Interact()
	{
        if(_isSleeping)
        {
            return false;
        }

        ShowDialogue();
        var box = DialogueBox.Show("SLEEP", "Do you want to sleep or save?", "SLEEP", "SAVE", "CANCEL", DialogueIcon.None, DialogueType.Base);
        box.Accept += () =>
        {
            // The dialogue stays open while the player decides, so the sleeping flag is checked
            // again here. A y above -0.5 counts as out of water.
            if (transform.position.y > -0.5f && !_isSleeping)
            {
                // The test is strictly greater: a sleep that ended exactly four game hours ago is
                // still refused.
                if (GameTime.GetHoursSince(_LastTimeSlept) > MINIMUM_HOURS_BETWEEN_SLEEP)
                {
                    HideDialogue();
                    Timing.RunCoroutine(Sleep());
                }
                else
                {
                    HideDialogue();
                    NotificationSystem.Instance.KillCurrentNotification();
                    NotificationSystem.Instance.NewNotification("You can't sleep again so soon.", 5f);
                }
            }
            else
            {
                HideDialogue();
                NotificationSystem.Instance.KillCurrentNotification();
                NotificationSystem.Instance.NewNotification("You can't sleep underwater.", 5f);
            }
           
        };
        // The second button, SAVE, reports through Decline.
        box.Decline += SaveGame; ;
        box.Cancel += HideDialogue;

        return true;
	}

    void ShowDialogue()
    {
        _cursorVisible = Cursor.visible;
        _cursorLockMode = Cursor.lockState;

        EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
        EventManager.RaiseEvent(new FreezeCameraEvent(true));
        EventManager.RaiseEvent(new FreezeMovementEvent(true));
        EventManager.RaiseEvent(new FreezeGameInputEvent(true));
        EventManager.RaiseEvent(new FreezeInventoryMenuEvent(true));
        EventManager.RaiseEvent(new FreezeCraftingMenuEvent(true));

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }

    void HideDialogue()
    {
        EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
        EventManager.RaiseEvent(new FreezeCameraEvent(false));
        EventManager.RaiseEvent(new FreezeMovementEvent(false));
        EventManager.RaiseEvent(new FreezeGameInputEvent(false));
        EventManager.RaiseEvent(new FreezeInventoryMenuEvent(false));
        EventManager.RaiseEvent(new FreezeCraftingMenuEvent(false));

        Cursor.visible = _cursorVisible;
        Cursor.lockState = _cursorLockMode;
    }

    void SaveGame()
    {
        HideDialogue();

        SaveManager.Save(() =>
        {
            NotificationSystem.Instance.KillCurrentNotification();
            NotificationSystem.Instance.NewNotification("Game saved.", 2f);
        });
    }
	
	IEnumerator<float> Sleep()
	{
		// HideDialogue unfroze the main menu just before this coroutine started, so it is frozen
		// again for the whole sleep.
		EventManager.RaiseEvent(new FreezeMainMenuEvent(true));
		_isSleeping = true;

		// IsBusy is a counter, and the decrement at the end balances this increment.
		PlayerMovement.Instance.IsBusy++;

		yield return Singleton<Fader>.Instance.FadeOut(3, FadeType.Black);

		// Advances the clock by nine hours in two steps, first up to midnight and then the rest.
		// At 21:00, hours is 3 and remaining is 6, giving +3 and then +6. At 10:00, hours is 14,
		// so Min gives +9 and remaining clamps to 0.
		float hours = 24 - Singleton<GameTime>.Instance.MilitaryTime;
		float remaining = Mathf.Clamp(SLEEP_TIME - hours, 0, SLEEP_TIME);

		Singleton<GameTime>.Instance.MilitaryTime += Mathf.Min(hours, SLEEP_TIME);
		yield return Timing.WaitForSeconds(0.5f);
		Singleton<GameTime>.Instance.MilitaryTime += remaining;
        yield return Timing.WaitForSeconds(1.5f);

		// Recorded after waking, so the cooldown runs from the end of the sleep.
		_LastTimeSlept = GameTime.Now;

		yield return Singleton<Fader>.Instance.FadeIn(3, FadeType.Black);

		_isSleeping = false;

		PlayerMovement.Instance.IsBusy--;
		EventManager.RaiseEvent(new FreezeMainMenuEvent(false));
	}

	public override JObject Save()
	{
		JObject jData = base.Save();

		jData.AddField("LastTimeSlept", _LastTimeSlept.Serialize());

		return jData;
	}

	public override void Load(JObject data)
	{
		base.Load(data);

		var lastSleepTime = data.GetField("LastTimeSlept");
		if(lastSleepTime)
		{
			_LastTimeSlept = lastSleepTime.Deserialize<System.DateTime>();
		}
	}
}
