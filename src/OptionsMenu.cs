/*
 * Drives the options screen: it shows one of four option panels at a time, tracks whether there
 * are unapplied edits, and routes the apply and reset buttons to callbacks supplied through
 * SetApplyEvent and SetResetEvent. Switching panels and leaving the screen both pass through a
 * save prompt when edits are pending. Clearing the dirty flag after it was set raises
 * OptionsAppliedEvent. Outside the menu state it also reloads input, and outside the introduction
 * it reloads audio, mouse look, watch and movement settings. Tooltip changes are animated as a
 * fade out, a text swap and a fade in on the same Text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using Smooth.Slinq;
using Prinelix.UI;
using Prinelix.Events;

public class OptionsMenu : Singleton<OptionsMenu>, IMenuPanel {
	/// <summary>
	/// Duration of each half of the tooltip fade, so a full tooltip change takes 0.3 s.
	/// </summary>
	float _speed = 0.15f;

	[SerializeField]
	GameObject _optionsMenuPanel;
	[SerializeField]
	GeneralMenu _generalMenu;
	[SerializeField]
	GraphicsMenu _graphicsMenu;
	[SerializeField]
	AudioMenu _audioMenu;
	[SerializeField]
	InputMenu _inputMenu;
	
	[SerializeField]
	Button _generalButton;
	[SerializeField]
	Button _graphicsButton;
	[SerializeField]
	Button _audioButton;
	[SerializeField]
	Button _inputButton;
	
	[SerializeField]
	Button _backButton;
	[SerializeField]
	Button _applyButton;
	[SerializeField]
	Button _resetButton;
	
	[SerializeField]
	Text _optionDescription;
	public Text OptionDescription { get { return _optionDescription; } set { _optionDescription = value; } }
	
	IOptionPanel _currentPanel;
	public IOptionPanel CurrentPanel { get { return _currentPanel; } }
	
	List<IOptionPanel> _menuPanels;
	
	bool _isOpen;
	public bool IsOpen { get { return _isOpen; } }
	
	bool _isDirty;
	
	//tooltip for fading purposes
	string _tip;

	void Awake()
	{
		QualitySettings.vSyncCount = 0;
		
		// ShowPanel uses this list only to hide every panel other than the chosen one.
		_menuPanels = new List<IOptionPanel>() { _generalMenu, _graphicsMenu, _audioMenu, _inputMenu };
		
		SetControlEvents();
	}
	
	public void ShowView()
	{
		_isOpen = true;
		_optionsMenuPanel.SetActive(true);
		
		ClearTooltip();
		
		_generalButton.Select();		
		SelectPanel(_generalMenu);
	}
	
	public void HideView()
	{
		_isOpen = false;
		
		ResetDirtySettings();
		
		_optionsMenuPanel.SetActive(false);
		
		_currentPanel = null;
	}
	
	public void Save()
	{
		Options.Save();
		ResetDirtySettings();
	}
	
	private void SetControlEvents()
	{
		_backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(Back_Click));
		
		_generalButton.onClick.AddListener(() => SelectPanel(_generalMenu));
		_graphicsButton.onClick.AddListener(() => SelectPanel(_graphicsMenu));
		_audioButton.onClick.AddListener(() => SelectPanel(_audioMenu));
		_inputButton.onClick.AddListener(() => SelectPanel(_inputMenu));
	}
	
	public void SetApplyEvent(UnityEngine.Events.UnityAction callback)
	{
		// RemoveAllListeners drops the callback that an earlier call added with AddListener, so
		// only the latest callback runs on a click.
		_applyButton.onClick.RemoveAllListeners();
		_applyButton.onClick.AddListener(callback);
	}
	
	public void SetResetEvent(UnityEngine.Events.UnityAction callback)
	{
		_resetButton.onClick.RemoveAllListeners();
		_resetButton.onClick.AddListener(callback);
	}
	
	void SelectPanel(IOptionPanel panel)
	{
		// Re-selecting the visible panel does nothing, so no prompt appears.
		if (_currentPanel == panel)
		{
			return;
		}
		
		if (_isDirty)
		{
			DialogueBoxViewPresenter dialogue = DialogueBox.Show("SAVE CHANGES", "Do you want to save changes?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
			// Accept applies the panel being left before switching. Both paths reach ShowPanel,
			// whose reset finds the dirty flag still set and so raises OptionsAppliedEvent.
			dialogue.Accept += () => { _currentPanel.Apply(); ShowPanel(panel); };
			dialogue.Decline += () => { ShowPanel(panel); };
		}
		else
		{
			ShowPanel(panel);
		}
	}
	
	void ShowPanel(IOptionPanel panel)
	{
		_menuPanels.Slinq()
			.Where(mpanel => mpanel != panel)
				.ForEach(mpanel => mpanel.HideView());
		
		panel.ShowView();
		_currentPanel = panel;
		
		ResetDirtySettings();
	}
	
	public void SetDirtySettings()
	{
		// Only the first edit after a reset enables the buttons; later calls change nothing.
		if (!_isDirty)
		{
			_isDirty = true;
			
			_applyButton.interactable = true;
			_resetButton.interactable = true;
		}
	}
	
	public void ResetDirtySettings()
	{	
		if (_isDirty)
		{
			//Tell all game elements that they should update their settings if needed
			EventManager.RaiseEvent<OptionsAppliedEvent>(new OptionsAppliedEvent());
			
			//Update input settings if options have been applied and a game is active
			if(Game.State != GameState.MENU)
			{
				CInputSettings.ReloadInput( Options.InputSettings );
				
				if(Game.State != GameState.INTRODUCTION)
				{
					//Update audio settings
					AudioManager.Instance.LoadVolume();
					
					//Update mouse look settings
					MouseLook.Instance.LoadSettings();
					
					PlayerWatch.Instance.LoadOptions();
					
					PlayerMovement.Instance.LoadOptions();
				}
			}
		}
		
		// These steps run on every call, dirty or not, so ShowPanel, Save and HideView always
		// leave apply and reset disabled.
		_isDirty = false;
		
		_applyButton.interactable = false;
		_resetButton.interactable = false;
	}
	
	void Back_Click()
	{
		if (_isDirty)
		{
			DialogueBoxViewPresenter dialogue = DialogueBox.Show("SAVE CHANGES", "Do you want to save changes before exiting?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
			// Accept runs whatever apply callback is installed by invoking the button's onClick,
			// and then HideView resets the dirty state.
			dialogue.Accept += () => { _applyButton.onClick.Invoke(); HideView(); MainMenuController.Instance.ShowView(); };
			dialogue.Decline += () => { HideView(); MainMenuController.Instance.ShowView(); };
		}
		else
		{
			HideView();
			MainMenuController.Instance.ShowView();
		}
	}
	
	public void FadeTooltip(string tip)
	{
		// The check compares against the displayed text, so asking for the tooltip already shown
		// starts no fade.
		if (_optionDescription.text == tip)
		{
			return;
		}
		
		_tip = tip;
		
		FadeTooltipOut();
	}
	
	void FadeTooltipOut()
	{
		float alpha = _optionDescription.color.a;
		
		// Cancelling all tweens on this object restarts the fade from the current alpha. For
		// example, at alpha 0.6 the fade-out runs from 0.6 to 0 over 0.15 s, and then
		// FadeTooltipIn shows the most recent _tip.
		LeanTween.cancel(gameObject);
		
		LeanTween.value(gameObject, FadeCallback, alpha, 0f, _speed)
				 .setOnComplete(FadeTooltipIn);
	}
	
	void FadeTooltipIn()
	{
		_optionDescription.text = _tip;
		
		LeanTween.value(gameObject, FadeCallback, 0f, 1f, _speed);
	}
	
	void FadeCallback(float fade)
	{
		Color color = _optionDescription.color;
		color.a = fade;
		_optionDescription.color = color;
	}
	
	void ClearTooltip()
	{
		_optionDescription.text = string.Empty;
	}
}
