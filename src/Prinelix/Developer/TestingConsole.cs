/*
 * A singleton developer console that the slash key opens and closes. Start finds the view
 * presenter, subscribes to its buttons, initializes Prefabs and builds one list element per
 * prefab, sorted by name. Picking an element stores its prefab and relabels the create button. The
 * create button hands the stored prefab to a DeveloperToolSpawner found in the scene. Show freezes
 * the camera and movement through events and saves the cursor state, and Hide later restores that
 * saved state.
 */
using System.Linq;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.Developer
{
    public class TestingConsole : Singleton<TestingConsole>
    {
        private TestingConsoleViewPresenter _viewPresenter;
        
        private GameObject _selectedPrefab;

        private bool _open;
        private CursorLockMode _cursorLockMode;
        private bool _cursorVisibility;

        private void Start()
        {
            // Start needs a TestingConsoleViewPresenter in the scene: if none is found, the next
            // line throws a NullReferenceException.
            _viewPresenter = FindObjectOfType<TestingConsoleViewPresenter>();
            _viewPresenter.CreatePrefabButton.Click += CreatePrefabButton_Clicked;
            _viewPresenter.FlyModeButton.Click += FlyModeButton_Clicked;

            // Init Prefabs Helper -> We want to load buttons here because they inherit monobehaviour.. need to get in scene to run update for prefab list.
            Prefabs.Initialize();
            // Order Prefab List
            foreach (var prefab in Prefabs.PrefabReferences.OrderBy(p => p.GameObject.name))
            {
                var element = Instantiate(_viewPresenter.PrefabListElementPrefab);
                // Passing false keeps the element's local position, rotation and scale relative to
                // the container instead of preserving its world placement.
                element.transform.SetParent(_viewPresenter.PrefabListContainer.transform, false);
                element.Text.text = prefab.GameObject.name;
                element.Prefab = prefab.GameObject;
                // The console subscribes to every element, so any click in the list routes to
                // PrefabElementButton_Clicked with that element's prefab.
                element.Click += PrefabElementButton_Clicked;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Slash))
            {
                if (!_open)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        private void Show()
        {
            _open = true;
            _viewPresenter.Show();

            EventManager.RaiseEvent(new FreezeCameraEvent(true));
            EventManager.RaiseEvent(new FreezeMovementEvent(true));

            // The cursor state is captured before it is overridden, so Hide can put back exactly
            // what was active before the console opened.
            _cursorLockMode = Cursor.lockState;
            _cursorVisibility = Cursor.visible;
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;
        }

        private void Hide()
        {
            // The guard makes Hide a no-op when the console is already closed, so Close can be
            // called at any time.
            if (_open)
            {
                _open = false;
                _viewPresenter.Hide();

                EventManager.RaiseEvent(new FreezeCameraEvent(false));
                EventManager.RaiseEvent(new FreezeMovementEvent(false));

                Cursor.lockState = _cursorLockMode;
                Cursor.visible = _cursorVisibility;
            }
        }

        public static void Close()
        {
            // Other code can close the console without holding a reference. Nothing happens when
            // the instance is missing or disabled.
            if (Instance && Instance.enabled)
            {
                Instance.Hide();
            }
        }

        #region Event Handlers

        public void PrefabElementButton_Clicked(GameObject prefab)
        {
            _selectedPrefab = prefab;
            // For a prefab named Crate, the button reads CREATE PREFAB "Crate".
            _viewPresenter.CreatePrefabButton.Text = "CREATE PREFAB \"" + _selectedPrefab.name + "\"";
        }

        public void CreatePrefabButton_Clicked()
        {
            // The spawner is looked up on every click, and with no spawner in the scene the click
            // does nothing. If no element has been picked yet, _selectedPrefab is still null and
            // that null is what gets passed.
            var prefabSpawner = FindObjectOfType<DeveloperToolSpawner>();
            if (prefabSpawner)
            {
                prefabSpawner.Create( _selectedPrefab );            
            }
        }

        private void FlyModeButton_Clicked()
        {
            if (PlayerDevmode.Instance)
            {
                // The label is built from InFlyMode before SwitchModes runs. While InFlyMode is
                // true it becomes FLY MODE OFF, otherwise FLY MODE ON.
                _viewPresenter.FlyModeButton.Text = "FLY MODE " + (PlayerDevmode.Instance.InFlyMode ? "OFF" : "ON");
                PlayerDevmode.Instance.SwitchModes();
            }
        }

        #endregion

    }
}
