/*
 * Fades a full-screen black image held by a FaderView, as a scene-wide singleton. FadeOut raises
 * the image alpha from 0 to 1 and FadeIn lowers it from 1 to 0, each along a cubic easing curve on
 * a Timing coroutine. Both first call ResetFade, which stops any running fade and snaps the alpha
 * to the start value, so a new fade never competes with an old one. The value returned by
 * Timing.WaitUntilDone lets a caller yield on the fade inside its own coroutine, as GameScreens
 * does.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;

namespace Prinelix.UI
{
    public class Fader : Singleton<Fader>
    {
        FaderView _view;

        IEnumerator<float> _fadeInSequence, _fadeOutSequence;

        void Start()
        {
            _view = FindObjectOfType<FaderView>();
            // Starts fully black; until FadeIn is called the screen stays covered.
            ResetFade(FadeDirection.In);
        }

        public void ResetFade(FadeDirection fade)
        {
            Timing.KillCoroutine(_fadeInSequence);
            Timing.KillCoroutine(_fadeOutSequence);

            Color color = _view.BlackImage.Color;
            color.a = fade == FadeDirection.In ? 1 : 0;
            _view.BlackImage.Color = color;
        }

        public float FadeIn(float time, FadeType type = FadeType.Black)
        {
            ResetFade(FadeDirection.In);
            _fadeInSequence = Timing.RunCoroutine(FadeIn_Sequence(time));
            return Timing.WaitUntilDone(_fadeInSequence);
        }

        IEnumerator<float> FadeIn_Sequence(float time)
        {
            float rate = 1 / time;
            float timer = 0;
            // With a time of zero or below the loop never runs and the alpha keeps the value
            // ResetFade set.
            while (timer < time)
            {
                timer += Time.deltaTime;

                Color color = _view.BlackImage.Color;
                color.a = Mathf.Max(0, 1 - Easing.EaseIn(timer * rate, EasingType.Cubic));
                _view.BlackImage.Color = color;
                yield return 0f;
            }
        }

        public float FadeOut(float time, FadeType type = FadeType.Black)
        {
            ResetFade(FadeDirection.Out);
            _fadeOutSequence = Timing.RunCoroutine(FadeOut_Sequence(time));
            return Timing.WaitUntilDone(_fadeOutSequence);
        }

        IEnumerator<float> FadeOut_Sequence(float time)
        {
            float rate = 1 / time;
            float timer = 0;
            while (timer < time)
            {
                timer += Time.deltaTime;

                Color color = _view.BlackImage.Color;
                color.a = Mathf.Min(1, Easing.EaseOut(timer * rate, EasingType.Cubic));
                _view.BlackImage.Color = color;
                yield return 0f;
            }
        }
    }
}
