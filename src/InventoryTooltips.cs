/*
 * Shows a hover tooltip for an inventory item after a delay. If the panel is hidden, Show stores
 * the item and runs a LeanTween value tween on this object purely as a timer whose completion
 * calls ShowWindow; if the panel is already open, it refreshes at once. ShowWindow fills in the
 * name and description, a classification line coloured from the lookup built in Awake, and a
 * properties line and icon chosen per classification. Hide cancels any pending timer before
 * hiding, so a hover that ends before the delay leaves the panel closed.
 */
using UnityEngine;
using Prinelix;
using Prinelix.Utilities;
using Newtonsoft.Json;
using UnityEngine.UI;
using Prinelix.Crafting;
using System;
using System.Collections.Generic;
using uTools;

public class InventoryTooltips : Singleton<InventoryTooltips> {

    [SerializeField]
    private GameObject _tooltipGameObject;
    [SerializeField]
    private float _tooltipShowDelay = 1;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Text _classificationText;
    [SerializeField]
    private Text _descriptionText;
    [SerializeField]
    private Text _propertiesText;
    [SerializeField]
    private Image _classificationIcon;
    [SerializeField]
    private Sprite _toolClassificationSprite;
    [SerializeField]
    private Sprite _foodClassificationSprite;
    [SerializeField]
    private Sprite _awesomeClassificationSprite;
    [SerializeField]
    private Sprite _medicalClassificationSprite;

    [SerializeField]
    private uTweenScale _tweenScale;
    [SerializeField]
    private uTweenAlpha _tweenAlpha;
    [SerializeField]
    private AudioClip _popupShowClip;

    [SerializeField]
    private ClassificationColor[] _classificationColors;

    private InteractiveObject _io;

    private float _timer;

    private bool _show;

    private void Awake()
    {
        _tooltipGameObject.SetActive(false);

        for (int i = 0; i < _classificationColors.Length; i++)
        {
            ClassificationColor color = _classificationColors[i];
            // Dictionary.Add throws on a repeated key, so each classification may appear only once
            // in _classificationColors.
            _classificationColorsLookup.Add(color.Classification, color.Color);
        }
    }

    public void Show(InteractiveObject io)
    {
        _io = io;

        if (_tooltipGameObject.activeSelf)
        {
            ShowWindow();
        }
        else
        {
            // Cancelling first restarts the delay when the pointer moves to another item before
            // the panel opens.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 0, 1, _tooltipShowDelay).setOnComplete( ShowWindow );
        }
    }

    private void ShowWindow()
    {
        _show = true;
        ResetTweeners();
        Singleton<AudioManager>.Instance.PlaySound(_popupShowClip, 0.05f);

        _tooltipGameObject.SetActive(true);
        _nameText.text = _io.DisplayName;
        _descriptionText.text = _io.Description;

        // Unclassified items get only a name and description; the classification line is blanked
        // and the method stops here.
        if (_io.Classification == InteractiveObjectClassification.NONE)
        {
            _classificationText.text = string.Empty;
            return;
        }                

        // Classifications without a colour entry fall back to white.
        Color color = _classificationColorsLookup.ContainsKey(_io.Classification) ? _classificationColorsLookup[_io.Classification] : Color.white;

        _classificationText.text = _io.Classification.ToString();
        _classificationText.color = color;

        // "--" remains as the properties text wherever the branch below sets nothing.
        _propertiesText.text = "--";
        _propertiesText.color = color;
        _classificationIcon.color = color;


        if (_io.Classification == InteractiveObjectClassification.Tool)
        {
            if (_io.CanUse || _io.CanUseOnObjects)
            {
                // The ratio is clamped to 0..1 and truncated by the int cast, so the text reads
                // from 0 to 100 and rounds down.
                var durString = (int)(Mathf.Clamp01(_io.DurabilityPoints / _io.OriginalDurabilityPoints) * 100f) + "% Durability";
                _propertiesText.text = _io.Invincible ? "Invincible" : durString;
            }
            _classificationIcon.enabled = true;
            _classificationIcon.sprite = _toolClassificationSprite;
        }
        else if (_io.Classification == InteractiveObjectClassification.Food)
        {
            InteractiveObject_FOOD food = _io as InteractiveObject_FOOD;
            if (food)
            {
                // Only counts above one get the plural.
                _propertiesText.text = food.Servings + (food.Servings > 1 ? " Servings" : " Serving");
                _classificationIcon.enabled = true;
                _classificationIcon.sprite = _foodClassificationSprite;
            }            
        }
        else if (_io.Classification == InteractiveObjectClassification.Awesome)
        {
            _classificationIcon.enabled = true;
            _classificationIcon.sprite = _awesomeClassificationSprite;
        }
        else if (_io.Classification == InteractiveObjectClassification.Craftable)
        {
            if (_io.IsDamageable)
            {
                // Truncated to a whole percent; this ratio is not clamped.
                var healthString = (int)(_io.HealthPoints / _io.OriginalHealthPoints * 100f) + "% Health";
                _propertiesText.text = healthString;
            }
            _classificationIcon.enabled = true;
            _classificationIcon.sprite = _toolClassificationSprite;
        }
        else if (_io.Classification == InteractiveObjectClassification.Medical)
        {
            _classificationIcon.enabled = true;
            _classificationIcon.sprite = _medicalClassificationSprite;
        }
        else
        {
            // Other classifications show health when damageable; otherwise the icon is hidden and
            // the properties line stays "--".
            if (_io.IsDamageable)
            {
                var healthString = (int)(_io.HealthPoints / _io.OriginalHealthPoints * 100f) + "% Health";
                _propertiesText.text = healthString;
            }
            else
                _classificationIcon.enabled = false;
        }
    }

    public void Hide()
    {
        var instance = Singleton<InventoryTooltips>.Instance;
        LeanTween.cancel(instance.gameObject);
        _tooltipGameObject.SetActive(false);
    }

    private void ResetTweeners()
    {
    }

    /// <summary>
    /// Static entry point that does nothing when no instance exists.
    /// </summary>
    public static void Close()
    {
        if (Singleton<InventoryTooltips>.Instance)
        {
            Singleton<InventoryTooltips>.Instance.Hide();
        }
    }

    /// <summary>
    /// Filled in Awake from _classificationColors. Field initializers run before Awake, so the
    /// dictionary exists in time.
    /// </summary>
    private Dictionary<InteractiveObjectClassification, Color> _classificationColorsLookup = new Dictionary<InteractiveObjectClassification, Color>();

    [System.Serializable]
    public class ClassificationColor
    {
        public InteractiveObjectClassification Classification;
        public Color Color;
    }

}
