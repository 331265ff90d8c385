/*
 * Toggles the map editor canvas, reaching base Show or Hide only when its active state changes,
 * and exposes MapTitleText, which MapEditorController sets to the map's name.
 */
using UnityEngine;

namespace Prinelix.UI
{
    [RequireComponent(typeof(MapEditorController))]
    public class MapEditorViewPresenter : ViewPresenter
    {
        [SerializeField]
        private GameObject _mapEditorCanvas;

        public TextViewAdapter MapTitleText;

        public override void Show()
        {
            if (!_mapEditorCanvas.activeSelf)
            {
                _mapEditorCanvas.SetActive(true);

                base.Show();
            }
        }

        public override void Hide()
        {
            if (_mapEditorCanvas.activeSelf)
            {
                _mapEditorCanvas.SetActive(false);

                base.Hide();
            }
        }
    }
}
