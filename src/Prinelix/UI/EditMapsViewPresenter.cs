/*
 * Holds the scene references that EditMapsController reads and writes, and toggles the panel
 * GameObject around the base ViewPresenter's show and hide. Show and Hide act only on a state
 * change, so calling either twice in a row runs the base method once.
 */
using UnityEngine;

namespace Prinelix.UI
{
    /// <summary>
    /// EditMapsController fetches this presenter with GetComponent in Awake, so the two must share
    /// a GameObject.
    /// </summary>
    [RequireComponent(typeof(EditMapsController))]
    public class EditMapsViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _mapEditorPanel;

        public GameObject MapEntryContainerGameObject;
        public TextureViewPresenter MapLargePreviewTexture;
        public TextViewAdapter MapTitleText;
        public TextViewAdapter MapDescriptionText;
        public TextViewAdapter MapAuthorText;
        public TextViewAdapter MapVersionText;
        public TextViewAdapter MapDateCreatedText;
        public TextViewAdapter MapLastEditedText;
        public ButtonViewPresenter EditButton;
        public ButtonViewPresenter DeleteButton;
        public GameObject MapEntryPrefab;
        
        public override void Show()
        {
            if(!_mapEditorPanel.activeSelf)
            {
                _mapEditorPanel.SetActive(true);
                base.Show();
            }
        }

        public override void Hide()
        {
            if (_mapEditorPanel.activeSelf)
            {
                _mapEditorPanel.SetActive(false);
                base.Hide();
            }
        }
    }
}
