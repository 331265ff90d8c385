/*
 * Drives a handheld compass. Each frame the needle eases toward a fixed world direction. Picking
 * the compass up tweens its lid open and shows a waypoint marker, and putting it down hides the
 * marker. Use stores the player's current position as the place where the marker appears.
 */
using UnityEngine;
using Prinelix.Utilities;

public class InteractiveObject_COMPASS : InteractiveObject
{
    float turnSpeed = 3f;

    [SerializeField]
    Vector3 trueNorth = new Vector3(1,0,0);

    [SerializeField]
    Transform _lid;
    [SerializeField]
    Transform compassPointer;

    [SerializeField]
    Transform _waypoint;

    Vector3 waypointPositionOffset;

    void Update()
    {
        // Eases toward the trueNorth heading at deltaTime times 3 per frame. The next line then
        // keeps only the local yaw, so the needle stays flat in its case.
        compassPointer.rotation = Quaternion.Lerp(compassPointer.rotation, Quaternion.LookRotation(trueNorth.normalized), Time.deltaTime * turnSpeed);
        compassPointer.localRotation = Quaternion.Euler(new Vector3(0, compassPointer.localEulerAngles.y, 0));
    }

    public override void Hold(bool holding)
    {
        DisplayWaypoint(holding);
        base.Hold(holding);

        if (holding)
        {
            if (_lid)
            {
                // Cancels any running tween, snaps the lid shut, then rotates it to -99 degrees
                // about x over half a second.
                LeanTween.cancel(gameObject);
                _lid.localRotation = Quaternion.identity;
                LeanTween.value(gameObject, AnimateLid, 0, -99, 0.5f).setEase(LeanTweenType.easeInOutQuad);
            }
        }
    }

    private void AnimateLid(float rotation)
    {
        _lid.localRotation = Quaternion.Euler(rotation * new Vector3(1, 0, 0));
    }

    void DisplayWaypoint(bool display)
    {
        if (!_waypoint)
            return;

        if (display)
        {
            _waypoint.gameObject.SetActive(true);
            _waypoint.position = waypointPositionOffset;

        }
        else
        {
            _waypoint.gameObject.SetActive(false);
        }
    }

    public override void Use()
    {
        // Stores an absolute world position, which DisplayWaypoint places the marker at.
        waypointPositionOffset = PlayerMovement.Instance.transform.position;
        base.Use();
    }
}
