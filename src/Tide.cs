/*
 * Moves the ocean level each frame between the low and high tide heights, weighted by the tide
 * curve at normalized game time.
 */
using UnityEngine;
using Prinelix;

public class Tide : MonoBehaviour
{
	[SerializeField] private AnimationCurve _tide;

	[SerializeField] private float _lowTideHeight;
	[SerializeField] private float _highTideHeight;

	// Update is called once per frame
	void Update ()
	{
		if (Ceto.Ocean.Instance)
		{
			// Mathf.Lerp clamps the curve value to 0..1.
			Ceto.Ocean.Instance.level = Mathf.Lerp(_lowTideHeight, _highTideHeight, _tide.Evaluate(Singleton<GameTime>.Instance.NormalizedTime));
		}
	}
}
