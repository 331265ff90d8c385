/*
 * Holds one prefab as a list entry. A press on its button raises Click with that prefab, so a
 * listener learns which prefab was picked.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer
{
    public delegate void GameObjectEventHandler(GameObject go);

    public class PrefabListElement : MonoBehaviour
    {
        public Text Text;
        public Button Button;
        public GameObject Prefab;

        public event GameObjectEventHandler Click;
        protected virtual void OnClick(GameObject go)
        {
            GameObjectEventHandler handler = Click;
            if (handler != null)
            {
                handler(go);
            }
        }

        private void Awake()
        {
            // Runtime listeners are cleared before this element's handler is added, so one press
            // calls OnClick once.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            // Clearing Click on destroy drops every subscriber this element still holds.
            Click = null;
        }

        private void OnClick()
        {
            OnClick(Prefab);
        }
    }
}
