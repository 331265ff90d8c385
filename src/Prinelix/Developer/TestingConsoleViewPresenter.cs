/*
 * Holds the testing console's UI references. It shows or hides the console by switching both the
 * developer canvas and the console panel on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinelix.UI;

namespace Prinelix.Developer
{
    public class TestingConsoleViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _developerUICanvas;
        [SerializeField]
        private GameObject _testingConsolePanel;

        public TextButtonViewPresenter FlyModeButton;
        public TextButtonViewPresenter CreatePrefabButton;
        public PrefabListElement PrefabListElementPrefab;
        public GameObject PrefabListContainer;

        public override void Show()
        {
            // The panel's activeSelf serves as the open flag, so a repeated Show or Hide changes
            // nothing and raises no second ViewShow or ViewHide.
            if (!_testingConsolePanel.activeSelf)
            {
                _developerUICanvas.SetActive(true);
                _testingConsolePanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_testingConsolePanel.activeSelf)
            {
                _developerUICanvas.SetActive(false);
                _testingConsolePanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
