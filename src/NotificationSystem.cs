/*
 * Queues notifications and shows them one at a time on a single UI panel. NewNotification appends
 * to the list and starts the Notify coroutine only when the _notifying flag is clear, so at most
 * one display loop runs. Notify shows the head entry, plays the show sound, waits out the scale
 * tween and the entry's duration, plays the hide sound, waits another tween length, then drops the
 * head. FinishedNotifying then either restarts Notify for the next entry or hides the widgets.
 * KillCurrentNotification stops the loop and empties the whole queue at once.
 */
using System.Collections;
using System.Collections.Generic;
using uTools;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSystem : Singleton<NotificationSystem> {
    [SerializeField]
    private float _notificationSoundVolume = 1f;

    [SerializeField]
    private GameObject _notificationGameObject;
    [SerializeField]
    private Text _notificationText;
    [SerializeField]
    private Image _notificationBackgroundImage;
    [SerializeField]
    private uTweenScale _tweenScale;
    [SerializeField]
    private AudioClip _notificationShowSound;
    [SerializeField]
    private AudioClip _notificationHideSound;

    private List<Notification> _notifications = new List<Notification>();
    public List<Notification> Notifications {
        get { return _notifications; }
        set { _notifications = value; }
    }

    private List<Notification> _notificationPool;
    /// <summary>
    /// Filled once in Awake and toggled as a group to show or hide the panel.
    /// </summary>
    private UnityEngine.EventSystems.UIBehaviour[] _notificationWidgets;

    private bool _notifying = false;

    private void Awake() {
        // Passing true also collects widgets on inactive children, so everything under the
        // background can be switched together.
        _notificationWidgets = _notificationBackgroundImage.GetComponentsInChildren<UnityEngine.EventSystems.UIBehaviour>(true);

        EnableWidgets(false);
    }

    public void NewNotification(string text, float duration = 2f) {
        _notifications.Add(new Notification(text, duration));
        // Entries added while a notification is showing just wait in the list, because the running
        // coroutine picks them up in FinishedNotifying.
        if (!_notifying) {
            StartCoroutine(Notify());
        }
    }

    IEnumerator Notify() {
        _notifying = true;

        EnableWidgets(true);
        ResetTweeners();

        _notificationText.text = _notifications[0].Text;
        Singleton<AudioManager>.Instance.PlaySound(_notificationShowSound, _notificationSoundVolume, true);

        // The first tween wait covers the scale-in, so the entry's own Duration counts only from
        // when the panel is fully shown.
        yield return new WaitForSeconds(_tweenScale.duration);

        yield return new WaitForSeconds(_notifications[0].Duration);

        Singleton<AudioManager>.Instance.PlaySound(_notificationHideSound, _notificationSoundVolume, true);

        yield return new WaitForSeconds(_tweenScale.duration);

        // The head is removed only after the hide wait, so index 0 stays the entry on screen for
        // the whole cycle.
        _notifications.RemoveAt(0);

        FinishedNotifying();
    }

    void FinishedNotifying() {
        if (_notifications.Count == 0) {
            _notifying = false;
            EnableWidgets(false);
        }
        else {
            StartCoroutine(Notify());
        }
    }

    public void KillCurrentNotification() {
        // This stops every coroutine on this component, not just Notify, before the queue and flag
        // are reset.
        StopAllCoroutines();
        ResetTweeners();
        _notifications.Clear();
        _notifying = false;
        EnableWidgets(false);
    }

    void EnableWidgets(bool value) {
        foreach (var widget in _notificationWidgets) {
            widget.enabled = value;
        }
    }

    void ResetTweeners() {
    }
}
