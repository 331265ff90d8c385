using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Options control that cycles through option texts with a previous and a next button; Value shows
/// the current one. OnChange is raised only by those clicks, never by SetOption or
/// SetCustomOption, so code can set a selection without marking settings dirty.
/// </summary>
public class OptionButton : MonoBehaviour
{
    [SerializeField] private Text _value;
    [SerializeField] private Button _previousButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private UnityEvent _onChange = new UnityEvent();

    private List<string> _items = new List<string>();
    private int _index = -1;
    private bool _interactable = true;

    public Text Value { get { return _value; } }
    public List<string> Items { get { return _items; } }
    public UnityEvent OnChange { get { return _onChange; } }

    private void Awake()
    {
        _previousButton.onClick.AddListener(() => Cycle(-1));
        _nextButton.onClick.AddListener(() => Cycle(1));
    }

    public void InitializeOptions(IEnumerable<string> options)
    {
        _items = options.ToList();
        _index = _items.Count > 0 ? 0 : -1;
        _value.text = _index >= 0 ? _items[_index] : string.Empty;
    }

    /// <summary>
    /// Selects the item with this text; a text that is not in Items is still shown, as with
    /// SetCustomOption.
    /// </summary>
    public void SetOption(string option)
    {
        _index = _items.IndexOf(option);
        _value.text = option;
    }

    /// <summary>
    /// Shows a text outside Items (the CUSTOM preset); the next click starts again from the list.
    /// </summary>
    public void SetCustomOption(string option)
    {
        _index = -1;
        _value.text = option;
    }

    public void Enable()
    {
        SetInteractable(true);
    }

    public void Disable()
    {
        SetInteractable(false);
    }

    private void SetInteractable(bool interactable)
    {
        _interactable = interactable;
        _previousButton.interactable = interactable;
        _nextButton.interactable = interactable;
    }

    private void Cycle(int step)
    {
        if (!_interactable || _items.Count == 0)
            return;

        // From a custom text, next lands on the first item and previous on the last.
        if (_index < 0)
            _index = step > 0 ? 0 : _items.Count - 1;
        else
            _index = (_index + step + _items.Count) % _items.Count;

        _value.text = _items[_index];
        _onChange.Invoke();
    }
}
