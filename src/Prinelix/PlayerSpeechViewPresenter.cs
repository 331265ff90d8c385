using UnityEngine;
using Prinelix.UI;

namespace Prinelix
{
    /// <summary>
    /// The subtitle panel PlayerSpeech fills and shows while a line is spoken.
    /// </summary>
    public class PlayerSpeechViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _subtitlesPanel;

        public TextViewAdapter SubtitlesText;

        public override void Show()
        {
            _subtitlesPanel.SetActive(true);
            base.Show();
        }

        public override void Hide()
        {
            _subtitlesPanel.SetActive(false);
            base.Hide();
        }
    }
}
