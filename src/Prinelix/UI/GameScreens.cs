/*
 * Plays a death-screen sequence on a Timing coroutine: a fade to black, the death group shown, a
 * fade back in with an audio cue, the press-escape text faded up, then a wait for Escape, a final
 * fade to black and the callback. The view and the Fader are looked up in Start, so Show must run
 * after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using Prinelix.Events;

namespace Prinelix.UI
{
    public class GameScreens : Singleton<GameScreens>
    {
        GameScreensView _view;
        Fader _fader;

        void Start()
        {
            _view = GetComponent<GameScreensView>();
            _fader = FindObjectOfType<Fader>();
        }

        public void Show(GameScreen screen, System.Action callback)
        {
            Timing.RunCoroutine(Show_Sequence(callback));
        }

        IEnumerator<float> Show_Sequence(System.Action callback)
        {
            // Fade Out
            yield return _fader.FadeOut(3.0f, FadeType.Black);

            // Death Screen
            _view.DeathScreenGroup.SetActive(true);

            // Fade In
            _fader.FadeIn(1.0f, FadeType.Black);

            // Play audio
            yield return Timing.WaitForSeconds(0.3f);
            // The fade-in above is not yielded on, so this plays 0.3 s into the 1 s fade-in, and
            // the 2.7 s wait that follows makes the hold 3 s in all.
            EventManager.RaiseEvent(new PlayAudioEvent(_view.DeathAudioClip));

            yield return Timing.WaitForSeconds(2.7f);

            // Fade In press escape text
            float rate = 0.5f;
            float timer = 0.0f;
            while(timer < 2)
            {
                timer += Time.deltaTime;
                Color color = _view.DeathPressEscapeText.Color;
                // Alpha climbs linearly, e.g. 0.5 at one second, and Clamp01 caps the last frame's
                // overshoot at 1.
                color.a = Mathf.Clamp01(timer * rate);
                _view.DeathPressEscapeText.Color = color;
                yield return 0f;
            }

            // GetKeyDown is true only on the frame of the press, so the loop checks it once per
            // frame by yielding.
            while(!Input.GetKeyDown(KeyCode.Escape))
            {
                yield return 0f;
            }

            // Responded to escape key by player
            yield return _fader.FadeOut(3.0f, FadeType.Black);

            // Invoke callback
            if (callback != null) callback();
        }

        public void Hide()
        {
        }
    }
}
