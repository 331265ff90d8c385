/*
 * Queues named voice lines and plays them one at a time with optional subtitles. Play finds the
 * clip by name in the inspector list, appends it to a queue, and starts the speech coroutine only
 * when nothing is playing. Each line shows its subtitle, plays after 0.1 s and stays up for 7 s
 * whatever the clip length. It then hides and moves on to the next queued line.
 */
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Prinelix
{
    public class PlayerSpeech : BaseBehavior
    {
        [SerializeField]
        private AudioSource _audio;
        public AudioSource Audio { get { return _audio; } }
        [SerializeField]
        private List<SpeechElement> _speech;
        [System.Serializable]
        private class SpeechElement
        {
            public AudioClip Clip;
            public string Subtitle;
        }
        private static PlayerSpeech _Instance;
        /// <summary>
        /// Found lazily with FindObjectOfType on first use and then cached; Play does nothing while
        /// no instance exists.
        /// </summary>
        public static PlayerSpeech Instance
        {
            get
            {
                if (!_Instance)
                {
                    _Instance = (PlayerSpeech)FindObjectOfType(typeof(PlayerSpeech));
                    if (!_Instance)
                    {
                    }
                }
                return _Instance;
            }
            protected set
            {
                _Instance = value;
            }
        }
        private PlayerSpeechViewPresenter _viewPresenter;
        public bool Subtitles { get; set; }
        private List<SpeechElement> _clips = new List<SpeechElement>();
        private bool _speaking;
        void Start()
        {
            // Speech_Sequence uses this presenter, so it must be found before the first line
            // plays.
            _viewPresenter = (PlayerSpeechViewPresenter)FindObjectOfType(typeof(PlayerSpeechViewPresenter));
        }
        public static void Play(string name)
        {
            if (Instance) Instance.Play_(name);
        }
        public static void PlayImmediate(string name)
        {

        }
        private void Play_(string name)
        {
            // Unknown names and entries without a clip are ignored; asking for the same line twice
            // queues it twice.
            SpeechElement element = _speech.Find(s => s.Clip != null && s.Clip.name == name);
            if (element != null)
            {
                _clips.Add(element);
                if (!_speaking)
                {
                    StartCoroutine(Speech_Sequence());
                }
            }
        }
        private IEnumerator Speech_Sequence()
        {
            _speaking = true;
            // The current line stays at the queue head while it plays and is removed only in
            // FinishSpeaking.
            SpeechElement speech = _clips[0];
            if (!string.IsNullOrEmpty(speech.Subtitle))
            {
                _viewPresenter.SubtitlesText.Text = speech.Subtitle;
                _viewPresenter.Show();
            }
            yield return new WaitForSeconds(0.1f);
            if (speech.Clip) 
            {
                _audio.PlayOneShot(speech.Clip);
            }
            yield return new WaitForSeconds(7.0f);
            _viewPresenter.Hide();
            yield return new WaitForSeconds(0.1f);
            FinishSpeaking();
        }
        private void FinishSpeaking()
        {
            // Chains the next coroutine while lines remain, so _speaking stays true across the
            // whole queue.
            if (_clips.Count > 1)
            {
                _clips.RemoveAt(0);
                StartCoroutine(Speech_Sequence());
            }
            else
            {
                _clips.Clear();
                _speaking = false;
            }
        }
    }
}
