/*
 * Builds a row of empty drop icons and an equal row of full drops that start hidden, then shows as
 * many full drops as there are servings. Initialize must run before Refresh, because Refresh only
 * touches the full drops that Initialize created. Show and Hide toggle the canvas.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;
using UnityEngine.UI;


public class WaterUI : MonoBehaviour
{
    [SerializeField]
    private Image _fullDropPrefab;

    [SerializeField]
    private Image _emptyDropPrefab;

    [SerializeField]
    private Transform _fullDropContainer;

    [SerializeField]
    private Transform _emptyDropContainer;

    [SerializeField]
    private Canvas _dropCanvas;

    private List<Image> _drops = new List<Image>();

    public void Initialize(int servings)
    {
        // Clears the list and destroys the old children so that repeated calls do not pile up
        // icons.
        _drops.Clear();

        foreach (Transform t in _fullDropContainer)
        {
            BravaNia.Destroy(t.gameObject);
        }

        foreach (Transform t in _emptyDropContainer)
        {
            BravaNia.Destroy(t.gameObject);
        }

        for (int i = 0; i < servings; i++)
        {
            var image = Instantiate(_emptyDropPrefab);
            image.transform.SetParent(_emptyDropContainer, false);
        }

        // Only the full drops are kept for Refresh, and the empty ones are not changed afterwards.
        for (int i = 0; i < servings; i++)
        {
            var image = Instantiate(_fullDropPrefab);
            image.transform.SetParent(_fullDropContainer, false);
            image.enabled = false;
            _drops.Add(image);
        }
    }

    public void Show()
    {
        _dropCanvas.enabled = true;
    }

    public void Hide()
    {
        _dropCanvas.enabled = false;
    }

    public void Refresh(int servings)
    {
        for (int i = 0; i < _drops.Count; i++)
        {
            // Servings 3 of 5 enables indices 0 to 2, while any value above the count shows them
            // all.
            _drops[i].enabled = servings - 1 >= i;
        }
    }
}
