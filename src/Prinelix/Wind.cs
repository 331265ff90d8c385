/*
 * Global wind state shared through static members: a heading in degrees, a speed starting at 30,
 * and a flat unit direction derived from the heading.
 */
using UnityEngine;
namespace Prinelix
{
public static class Wind {
	private static float _angle;
	public static float Angle {
		get {
			return _angle;
		}
		set {
			_angle = value;
            if (_angle > 360.0f) _angle = 0.0f;
            if (_angle < 0.0f) _angle = 360.0f;
	    }
	}
	public static Vector3 Direction {
		get {
			// Angle 0 points along negative x, and 90 points along positive z.
			var angle = Angle * Mathf.PI / 180.0f;
			var x = -Mathf.Cos(angle);
            var z = Mathf.Sin(angle);
            var direction = new Vector3(x, 0, z);
			return direction.normalized;
		}
    }
	private static float _speed = 30.0f;
	public static float Speed {
		get {
			return _speed;
		}
		set {
			_speed = value;
		}
	}
}
}
