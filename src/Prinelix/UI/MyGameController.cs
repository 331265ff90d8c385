/*
 * Runs the world setup screen: it loads local maps and the saved world, shows the world's 5x5 map
 * grid as slots, and lets the user drag local maps onto slots, update or remove them, then save,
 * reload or leave. UI objects are tied to map data through _mapEntries and _mapSlots. _isDirty is
 * set by each edit and cleared by a successful save, a reload or hiding, and it decides whether
 * leaving or starting a game first asks to save. Long steps show a wait dialogue and run through
 * LoadingDialogueTemp, and most confirmations do their work only from a dialogue's Accept or
 * Decline event.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Extensions = Prinelix.Serialization.Json.ExtensionMethods;

namespace Prinelix.UI
{
	public class MyGameController : MonoBehaviour 
	{
		private MyGameViewPresenter _viewPresenter;

		/// <summary>
		/// Links each local map entry in the list to the map it shows; rebuilt by UpdateMapEntries
		/// and read when an entry is dropped on a slot.
		/// </summary>
		private Dictionary<MapEntry, Map> _mapEntries = new Dictionary<MapEntry, Map>();
		/// <summary>
		/// Links each grid slot to the world map at its cell; UpdateMapSlots rebuilds it and
		/// UpdateMapSlot swaps one value.
		/// </summary>
		private Dictionary<MapSlot, Map> _mapSlots = new Dictionary<MapSlot, Map>();

		/// <summary>
		/// Set only while an entry is being dragged, so MapSlot_Drop can look up the dragged map.
		/// </summary>
		private MapEntry _currentDraggingMapEntry;
		/// <summary>
		/// Slot last clicked or dropped on; the update and remove handlers act on it, and
		/// UpdateMapSlots clears it while disabling those buttons.
		/// </summary>
		private MapSlot _currentMapSlot;

		private bool _isDirty;
		private bool _deleteSave;

		/// <summary>
		/// True when SaveManager reports a valid save file; it decides the Continue button, the new
		/// game warning and whether a player zone is read.
		/// </summary>
		private bool _validSave;

		/// <summary>
		/// Id of the map holding the player, read from the save; empty when there is no save to
		/// read.
		/// </summary>
		private string _playerZone;

		/// <summary>
		/// Handlers are attached once here and the view starts hidden until ShowView is called.
		/// LoadButton's click runs CancelButton_Click, the discard-and-reload prompt.
		/// </summary>
		private void Awake()
		{
			_viewPresenter = GetComponent<MyGameViewPresenter>();
			
			_viewPresenter.NewGameButton.Click += NewGameButton_Click;
			_viewPresenter.ContinueGameButton.Click += ContinueGameButton_Click;
			_viewPresenter.GenerateButton.Click += CreateNewWorldButton_Click;
			_viewPresenter.RemoveMapButton.Click += RemoveMapButton_Click;
			_viewPresenter.UpdateMapButton.Click += UpdateMapButton_Click;
			_viewPresenter.SaveButon.Click += SaveButton_Click;
			_viewPresenter.LoadButton.Click += CancelButton_Click;
			_viewPresenter.BackButton.Click += BackButton_Click;

			HideView();
		}

		public void ShowView()
		{
			_viewPresenter.Show();

			_validSave = SaveManager.ValidateSaveFile();

			_viewPresenter.ContinueGameButton.gameObject.SetActive(_validSave);

			// Reset buttons
			_viewPresenter.UpdateMapButton.Enable(false);
			_viewPresenter.RemoveMapButton.Enable(false);
			_viewPresenter.SaveButon.Enable(false);
			_viewPresenter.LoadButton.Enable(false);

			// The wait dialogue has no buttons and is destroyed only when Load reports completion,
			// which after a map error waits until the user accepts that error.
			var dialogueBox = DialogueBox.Show("LOADING", "Loading world. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);

			StartCoroutine(LoadingDialogueTemp(() =>
			{
				Load(() =>
				{
					dialogueBox.Destroy();
				});
			}));
		}

		public void HideView()
		{
			ResetDirty();
			
			_viewPresenter.Hide();
		}


		/// <summary>
		/// Waits two end-of-frame points and then 0.15 seconds before running Callback, giving a
		/// dialogue shown just before the call time to draw before the callback's work runs on the
		/// main thread.
		/// </summary>
		private IEnumerator LoadingDialogueTemp(Action Callback)
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForSeconds(0.15f);
			
			Callback();
		}

		/// <summary>
		/// Map load errors are reported but do not stop loading: once the user accepts, the world
		/// still loads, and OnComplete runs on both paths.
		/// </summary>
		private void Load(Action OnComplete)
		{
			var mapResults = LoadMaps();
			if (!mapResults.Succeeded)
			{
				var errorDialogue = DialogueBox.Show("ERROR", "There were errors loading some local maps:\n" + mapResults.Message, DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base);
				errorDialogue.Accept += delegate
				{
					StartCoroutine(LoadingDialogueTemp(() =>
					{
						LoadWorld();
						if (OnComplete != null) OnComplete();
					}));
				};
			}
			else
			{
				LoadWorld();
				if (OnComplete != null) OnComplete();
			}
		}
		
		/// <summary>
		/// The local map list and entry UI are refreshed even when loading partly failed, so maps
		/// that did load can still be dragged.
		/// </summary>
		private Terrain.LoadingResult LoadMaps()
		{
			var result = Prinelix.Terrain.Maps.LoadLocalMaps();

			// Update all available map maps
			UpdateMapEntries(Maps.MapList);

			// Clear the map preview
			UpdateMapPreview(null);

			return result;
		}

		private void LoadWorld()
		{
			var result = Prinelix.Terrain.World.LoadWorld();
			if (!result.Succeeded)
			{
				var errorDialogue = DialogueBox.Show("ERROR", "There were errors loading the world:\n" + result.Message, DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base);
				// After a world load error the user is offered a new world; declining hides the
				// screen, while accepting sets the seed from the input field, prefilled with
				// Environment.TickCount, and creates and saves the world behind a wait dialogue.
				errorDialogue.Accept += delegate
				{
					var createDialogue = DialogueBox.Show("CREATE NEW WORLD", "A world 'seed' is a number used to create new and random parts of the world each time you play!", DialogueButton.OkCancel, DialogueIcon.Information, DialogueType.Input);
					createDialogue.InputField.Text = Environment.TickCount.ToString();
					createDialogue.Decline += HideView;
					createDialogue.Accept += delegate
					{
						StrandedWorld.SetWorldSeed(createDialogue.InputField.Text);

						var dialogue = DialogueBox.Show("CREATING", "A new world is being created. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
						StartCoroutine(LoadingDialogueTemp(() =>
						{
							CreateWorld();
							dialogue.Destroy();
						}));
					};
				};
			}
			else
			{
				OnWorldCreated();
			}
		}

		/// <summary>
		/// Creates, saves and then displays the world; if the save fails, an error is shown but the
		/// grid is still rebuilt.
		/// </summary>
		private void CreateWorld()
		{
			Prinelix.Terrain.World.CreateWorld();
			SaveWorld();
			OnWorldCreated();
		}

		/// <summary>
		/// OnComplete runs only when the save succeeds, so ValidateChanges and BackButton_Click do
		/// not continue past a failed save; success also refreshes map statuses and clears the
		/// dirty state.
		/// </summary>
		private void SaveWorld(Action OnComplete = null)
		{
			var results = Prinelix.Terrain.World.SaveWorld();
			if (results.Succeeded)
			{
				ValidateMapsStatus();

				ResetDirty();

				if (OnComplete != null) OnComplete();
			}
			else
			{
				DialogueBox.Show("ERROR", "There was an error saving the world: \n" + results.Message, DialogueButton.Ok, DialogueIcon.Warning, DialogueType.Base);
			}
		}

		/// <summary>
		/// ValidatePlayerMap must run before UpdateMapSlots, because slot locking reads
		/// _playerZone.
		/// </summary>
		private void OnWorldCreated()
		{
			_viewPresenter.WorldSeedText.Text = StrandedWorld.WORLD_SEED.ToString();
			_viewPresenter.ContinueGameButton.gameObject.SetActive(_validSave);

			ValidateMapsStatus();

			ValidatePlayerMap();

			// Updates all MapSlots
			UpdateMapSlots(Prinelix.Terrain.World.MapList);
			
			// Clear the map preview
			UpdateMapPreview(null);
		}


		/// <summary>
		/// With no valid save, or with _deleteSave set, the zone is cleared so the grid locks the
		/// center cell instead. Otherwise the zone id comes from the PlayerZoneId field of the
		/// save's object named after the StrandedWorld type.
		/// </summary>
		private void ValidatePlayerMap()
		{
			if (!_validSave || _deleteSave)
			{
				_playerZone = string.Empty;
				return;
			}

			var saveFile = SaveManager.LoadSaveFile();

			var objectClass = saveFile.GetField(typeof(StrandedWorld).Name);
			if (objectClass != null && !objectClass.IsNull())
			{
				var playerZoneId = objectClass.GetField("PlayerZoneId");
				if (playerZoneId)
				{
					_playerZone = playerZoneId.GetValue<string>();
				}
			}
		}


		/// <summary>
		/// Returns false as soon as any cell of the world's 5x5 grid has the same editor id as
		/// newMap, and true when none match.
		/// </summary>
		private bool ValidateDuplicateMap(Map newMap)
		{
			for (int x = 0; x < 5; x++)
			{
				for (int y = 0; y < 5; y++)
				{
					var item = Prinelix.Terrain.World.MapList[x, y];

					if (item.EditorData.Id == newMap.EditorData.Id)
					{
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Uses the array's own bounds, so every cell is visited whatever the grid size.
		/// </summary>
		private void ValidateMapsStatus()
		{
			var maps = Prinelix.Terrain.World.MapList;
			var xLength = maps.GetUpperBound(0);
			var yLength = maps.GetUpperBound(1);

			for (int x = maps.GetLowerBound(0); x <= xLength; x++)
			{
				for (int y = maps.GetLowerBound(1); y <= yLength; y++)
				{
					var map = maps[x, y];
					ValidateMapStatus(map);
				}
			}
		}

		/// <summary>
		/// Procedural maps get no status. Other maps are compared with the local map of the same
		/// id: a lower world version, e.g. 1.0 against 1.2, is marked older; an equal or higher one
		/// is marked current; a map with no local match is marked unavailable.
		/// </summary>
		private void ValidateMapStatus(Map map)
		{
			if (!map.EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
			{
				var localItem = Prinelix.Terrain.Maps.MapList.FirstOrDefault(m => m.EditorData.Id == map.EditorData.Id);
				if (localItem != null)
				{
					if (map.EditorData.VersionNumber < localItem.EditorData.VersionNumber)
					{
						// Label as ‘Outdated Version’;
						map.EditorData.Status = Utilities.UGUI.UGUITools.FormatColor("Older Version", "FF4F00");
					}
					else
					{
						// Label as ‘Up to date Version’
						map.EditorData.Status = Utilities.UGUI.UGUITools.FormatColor("Current Version", "00B600");
					}
				}
				else
				{
					// Label as ‘Unavailable (No longer on disk)’
					map.EditorData.Status = Utilities.UGUI.UGUITools.FormatColor("Unavailable (No longer on disk)", "C40000");
				}
			}
		}

		/// <summary>
		/// Rebuilds the grid UI from scratch, dropping the old slot objects and the current
		/// selection.
		/// </summary>
		private void UpdateMapSlots(Map[,] maps)
		{
			_mapSlots.Clear();
			Utilities.BravaNia.DestroyAllChildren(_viewPresenter.MapSlotContainerGameObject.transform);

			// ceil(5 / 2) - 1 = 3 - 1 = 2, the middle index of a 0 to 4 row.
			int center = Mathf.CeilToInt(5f / 2f) - 1;

			// y is the outer loop, so slots are created row by row and cell [y, x] follows
			// container order; the loops assume a 5x5 map array.
			for (int y = 0; y < 5; y++)
			{
				for (int x = 0; x < 5; x++)
				{
					var ojb = Instantiate(_viewPresenter.MapSlotPrefab);
					ojb.transform.SetParent(_viewPresenter.MapSlotContainerGameObject.transform, false);

					var map = maps[y, x];

					var slot = ojb.GetComponent<MapSlot>();
					slot.PreviewImage.RawImage.texture = map.EditorData.SmallPreviewImage;
					slot.Drop += MapSlot_Drop;
					slot.Click += MapSlot_Click;

					// When a player zone is known, only the slot holding it is locked and tinted,
					// and other slots keep their current Valid flag. With no zone, the center cell
					// is locked instead and every other slot is made valid.
					if (!string.IsNullOrEmpty(_playerZone))
					{
						if (_playerZone == map.EditorData.Id)
						{
							map.EditorData.Valid = false;
							slot.PreviewImage.RawImage.color = new Color32(190, 135, 135, 255);
						}
					}
					else if (x == center && y == center)
					{
						// Disable user override of center tile
						map.EditorData.Valid = false;
						slot.PreviewImage.RawImage.color = new Color32(190, 135, 135, 255);
					}
					else
					{
						map.EditorData.Valid = true;
					}

					_mapSlots.Add(slot, map);

				}
			}

			_currentMapSlot = null;
			_viewPresenter.UpdateMapButton.Enable(false);
			_viewPresenter.RemoveMapButton.Enable(false);
		}

		/// <summary>
		/// Shows a newly placed map in its slot, stamps today's date and rebinds the slot to it. It
		/// then reuses MapSlot_Click with null event data, which that handler does not read, to
		/// refresh the preview, and selects the slot.
		/// </summary>
		public void UpdateMapSlot(MapSlot slot, Map map)
		{
			slot.PreviewImage.RawImage.texture = map.EditorData.SmallPreviewImage;
			map.EditorData.DateAdded = DateTime.Now.ToShortDateString();

			_mapSlots[slot] = map;

			MapSlot_Click(slot, null);
			EventSystem.current.SetSelectedGameObject(slot.gameObject);
		}


		/// <summary>
		/// Rebuilds the list of draggable local map entries, one per map, each wired to the drag
		/// handlers.
		/// </summary>
		private void UpdateMapEntries(IEnumerable<Map> data)
		{
			_mapEntries.Clear();
			Utilities.BravaNia.DestroyAllChildren(_viewPresenter.RegularMapEntryContainerGameObject.transform);

			foreach (var item in data)
			{
				var obj = Instantiate(_viewPresenter.MapEntryPrefab);

				var entry = obj.GetComponent<MapEntry>();
				entry.transform.SetParent(_viewPresenter.RegularMapEntryContainerGameObject.transform, false);
				entry.BeginDrag += MapEntry_BeginDrag;
				entry.Drag += MapEntry_Drag;
				entry.EndDrag += MapEntry_EndDrag;

				_mapEntries.Add(entry, item);

				UpdateMapEntry(entry, item);
			}
		}

		private void UpdateMapEntry(MapEntry entry, Map mapData)
		{
			entry.Name.Text = mapData.EditorData.Name;
			entry.Author.Text = "Author: " + mapData.EditorData.Author;
			entry.Description.Text = "Description: " + mapData.EditorData.Description;
			entry.SmallImagePreview.RawImage.texture = mapData.EditorData.SmallPreviewImage;
		}

		/// <summary>
		/// A null map resets every preview text to placeholders and disables Remove.
		/// </summary>
		private void UpdateMapPreview(Map map)
		{
			if (map != null)
			{
				_viewPresenter.MapTitleText.Text = map.EditorData.Name;
				_viewPresenter.MapAuthorText.Text = map.EditorData.Author;
				_viewPresenter.MapDescriptionText.Text = map.EditorData.Description;
				_viewPresenter.MapStatusText.Text = map.EditorData.Status;
				_viewPresenter.MapWorldVersionText.Text = map.EditorData.VersionNumber.ToString("F1");
				_viewPresenter.MapDateAddedText.Text = map.EditorData.DateAdded;
				
				var mapEditorData = Maps.MapList.FirstOrDefault(m => m.EditorData.Id == map.EditorData.Id);
				_viewPresenter.MapEditorVersionText.Text = mapEditorData != null ? mapEditorData.EditorData.VersionNumber.ToString("F1") : "--";
				// Update is offered only when the local map with the same id has a higher version
				// than the world copy and the slot is valid, e.g. 1.2 locally over 1.0 in the
				// world.
				_viewPresenter.UpdateMapButton.Enable(mapEditorData != null ? (mapEditorData.EditorData.VersionNumber > map.EditorData.VersionNumber) && map.EditorData.Valid : false);
				// Remove is offered for valid slots that do not hold a procedural map, since
				// removing turns a tile into a procedural one.
				_viewPresenter.RemoveMapButton.Enable(!map.EditorData.Id.Contains("INTERNAL_PROCEDURAL") && map.EditorData.Valid);
			}
			else
			{
				_viewPresenter.MapTitleText.Text = "SELECT A MAP TILE";
				_viewPresenter.MapAuthorText.Text = "--";
				_viewPresenter.MapDescriptionText.Text = "--";
				_viewPresenter.MapStatusText.Text = "--";
				_viewPresenter.MapWorldVersionText.Text = "--";
				_viewPresenter.MapEditorVersionText.Text = "--";
				_viewPresenter.MapDateAddedText.Text = "--";

				_viewPresenter.RemoveMapButton.Enable(false);
			}
		}

		/// <summary>
		/// With a save present the user first confirms the overwrite warning; in both cases unsaved
		/// edits go through ValidateChanges before NewGame runs.
		/// </summary>
		private void NewGameButton_Click()
		{
			if (_validSave)
			{
				var dialogue = DialogueBox.Show("NEW GAME", "Do you want to start a new game?\nThis could overwrite your existing saved game...", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
				dialogue.Accept += delegate
				{
					ValidateChanges(NewGame);
				};
			}
			else
			{
				ValidateChanges(NewGame);
			}
		}

		private void ContinueGameButton_Click()
		{
			ValidateChanges(ContinueGame);
		}

		/// <summary>
		/// Runs Callback at once when nothing is dirty. Otherwise Yes saves behind a wait dialogue
		/// and runs Callback only if the save succeeds, and No runs it without saving.
		/// </summary>
		private void ValidateChanges(Action Callback)
		{
			if (_isDirty)
			{
				var dialogue = DialogueBox.Show("SAVE CHANGES", "Do you want to save the latest world changes?", DialogueButton.YesNoCancel, DialogueIcon.None, DialogueType.Base);
				dialogue.Accept += delegate
				{
					var saveDialogue = DialogueBox.Show("SAVING", "Saving world data. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
					StartCoroutine(LoadingDialogueTemp(() =>
					{
						SaveWorld(Callback);
						saveDialogue.Destroy();
					}));
				};
				dialogue.Decline += delegate
				{
					Callback();
				};
			}
			else
			{
				Callback();
			}
		}

		private void NewGame()
		{
			Singleton<MainMenuController>.Instance.NewGame();
		}

		private void ContinueGame()
		{
			Singleton<MainMenuController>.Instance.ContinueGame();
		}

		/// <summary>
		/// Accepting backs up and deletes the current save, then creates and saves a world from the
		/// entered seed; the field starts with Environment.TickCount.
		/// </summary>
		private void CreateNewWorldButton_Click()
		{
			var dialogue = DialogueBox.Show("CREATE NEW WORLD", "WARNING! Creating a new world will ERASE ANY EXISTING SAVE FILE!", DialogueButton.OkCancel, DialogueIcon.Warning, DialogueType.Input);
			dialogue.InputField.Text = Environment.TickCount.ToString();

			dialogue.Accept += delegate
			{
				StrandedWorld.SetWorldSeed(dialogue.InputField.Text);

				var loadDialogue = DialogueBox.Show("CREATING", "A new world is being created. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
				StartCoroutine(LoadingDialogueTemp(() =>
				{
					DeleteSave();
					CreateWorld();
					loadDialogue.Destroy();
				}));
			};
		}

		/// <summary>
		/// Clearing _validSave makes OnWorldCreated hide Continue and makes ValidatePlayerMap drop
		/// the player zone, so the new grid locks its center cell.
		/// </summary>
		private void DeleteSave()
		{
			SaveManager.BackupSaveFile();
			SaveManager.DeleteSaveFile();

			_validSave = false;
		}

		/// <summary>
		/// Looks up the local map with the selected slot's id, and shows no dialogue if there is
		/// none. Accepting replaces the world map, rebinds the slot and marks the world dirty.
		/// </summary>
		private void UpdateMapButton_Click()
		{
			var editorMap = Maps.MapList.FirstOrDefault(map => map.EditorData.Id == _mapSlots[_currentMapSlot].EditorData.Id);
			if (editorMap != null)
			{
				var dialogue = DialogueBox.Show("UPDATE", "Do you want to update this zone with the current version?\nThis will ERASE ANY SAVE GAME DATA FOR THIS ZONE ONLY!\n\n" +
														 "Existing world version: " + _mapSlots[_currentMapSlot].EditorData.VersionNumber.ToString("F1") + "\n" +
														 "Replacing with editor version: " + editorMap.EditorData.VersionNumber.ToString("F1"),
														  DialogueButton.YesNo, DialogueIcon.Warning, DialogueType.Base);
				dialogue.Accept += delegate
				{
					Prinelix.Terrain.World.ReplaceMap(_mapSlots[_currentMapSlot], editorMap);
					UpdateMapSlot(_currentMapSlot, editorMap);
					SetDirty();
					
					_viewPresenter.UpdateMapButton.Enable(false);
				};
			}
		}

		/// <summary>
		/// After confirmation the selected map is replaced by a procedural tile behind a wait
		/// dialogue; the whole grid is then rebuilt from World.MapList and the preview cleared.
		/// </summary>
		private void RemoveMapButton_Click()
		{
			var dialogue = DialogueBox.Show("REMOVE", "Are you sure you want to remove '" + _mapSlots[_currentMapSlot].EditorData.Name + "' from the world?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
			dialogue.Accept += delegate
			{
				var dialog = DialogueBox.Show("REMOVING", "Removing the existing map tile and recreating the procedural map tile. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
				StartCoroutine(LoadingDialogueTemp(() =>
				{
					Prinelix.Terrain.World.ReplaceMapWithProceduralMap(_mapSlots[_currentMapSlot]);
					UpdateMapSlots(Prinelix.Terrain.World.MapList);
					UpdateMapPreview(null);
					SetDirty();
					dialog.Destroy();
				}));
			};
		}

		private void SaveButton_Click()
		{
			var saveDialogue = DialogueBox.Show("SAVING", "Saving world data. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
			StartCoroutine(LoadingDialogueTemp(() =>
			{
				SaveWorld();
				saveDialogue.Destroy();
			}));
		}

		/// <summary>
		/// Discards edits by reloading the saved world; _deleteSave is cleared first so that
		/// ValidatePlayerMap reads the player zone again.
		/// </summary>
		private void CancelButton_Click()
		{
			var dialogue = DialogueBox.Show("CANCEL", "Are you sure you want to discard any changes and reload the world?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
			dialogue.Accept += delegate
			{
				_deleteSave = false;	
				LoadWorld();
				ResetDirty();
			};
		}

		/// <summary>
		/// Works like ValidateChanges, with hiding the view as the follow-up; a failed save leaves
		/// the view open.
		/// </summary>
		private void BackButton_Click()
		{
			if (_isDirty)
			{
				var dialogue = DialogueBox.Show("SAVE CHANGES", "Do you want to save changes before exiting?", DialogueButton.YesNoCancel, DialogueIcon.None, DialogueType.Base);
				dialogue.Accept += delegate
				{
					var saveDialogue = DialogueBox.Show("SAVING", "Saving world data. Please wait...", DialogueButton.None, DialogueIcon.None, DialogueType.Base);
					StartCoroutine(LoadingDialogueTemp(() =>
					{
						SaveWorld(HideView);
						saveDialogue.Destroy();
					}));
				};
				dialogue.Decline += delegate
				{
					HideView();
				};
			}
			else
			{
				HideView();
			}
		}

		/// <summary>
		/// During a drag the handle shows the dragged entry's preview and follows the pointer.
		/// </summary>
		private void MapEntry_BeginDrag(object sender, PointerEventData eventData)
		{
			_currentDraggingMapEntry = (MapEntry)sender;
			_viewPresenter.MapHandle.gameObject.SetActive(true);
			_viewPresenter.MapHandle.HandleSprite.RawImage.texture = _currentDraggingMapEntry.SmallImagePreview.RawImage.texture;
		}

		private void MapEntry_Drag(object sender, PointerEventData eventData)
		{
			_viewPresenter.MapHandle.transform.position = eventData.position;
		}

		private void MapEntry_EndDrag(object sender, PointerEventData eventData)
		{
			_currentDraggingMapEntry = null;
			_viewPresenter.MapHandle.gameObject.SetActive(false);
		}

		private void MapSlot_Click(object sender, PointerEventData eventData)
		{
			var slot = ((MapSlot)sender);
			_currentMapSlot = slot;

			UpdateMapPreview(_mapSlots[_currentMapSlot]);
		}

		/// <summary>
		/// Locked slots ignore drops. A different map dropped on a non-procedural slot asks before
		/// replacing, the same map at another version opens the update prompt, and a procedural
		/// slot is replaced without asking. Each replacement is refused if the map already sits
		/// anywhere in the grid, so dropping the same map at the same version onto its own slot
		/// reports that it already exists.
		/// </summary>
		private void MapSlot_Drop(object sender, PointerEventData eventData)
		{
			var slot = ((MapSlot)sender);
			if (!_mapSlots[slot].EditorData.Valid)
			{
				// Not a valid map slot
				Debug.Log("Not valid");
				return;
			}

			Map editorMap;
			_mapEntries.TryGetValue(_currentDraggingMapEntry, out editorMap);

			// Make sure your selection isn't the same as the current map
			if (_mapSlots[slot].EditorData.Id != editorMap.EditorData.Id && !_mapSlots[slot].EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
			{
				// Validate that an identical zone isn't already in the world
				if (!ValidateDuplicateMap(editorMap))
				{
					DialogueBox.Show("SORRY", "The map '" + editorMap.EditorData.Name + "' already exists in the world.", DialogueButton.Ok, DialogueIcon.None, DialogueType.Base);
				}
				else
				{
					var dialogue = DialogueBox.Show("REPLACE", "Do you want to replace map '" + _mapSlots[slot].EditorData.Name + "' with map '" + editorMap.EditorData.Name + "'?", DialogueButton.YesNo, DialogueIcon.None, DialogueType.Base);
					dialogue.Accept += delegate
					{
						Prinelix.Terrain.World.ReplaceMap(_mapSlots[slot], editorMap);
						UpdateMapSlot(slot, editorMap);
						SetDirty();
					};
				}
			}
			else
			{
				if (_mapSlots[slot].EditorData.VersionNumber != editorMap.EditorData.VersionNumber && !_mapSlots[slot].EditorData.Id.Contains("INTERNAL_PROCEDURAL"))
				{
					// The map already exists in the world, but is of a different version. Update it...
					_currentMapSlot = slot;
					// UpdateMapButton_Click reads the selected slot, which is why the drop target
					// is selected just before the call.
					UpdateMapButton_Click();
				}
				else
				{
					// Validate that an identical zone isn't already in the world
					if (!ValidateDuplicateMap(editorMap))
					{
						DialogueBox.Show("SORRY", "The map '" + editorMap.EditorData.Name + "' already exists in the world.", DialogueButton.Ok, DialogueIcon.None, DialogueType.Base);
					}
					else
					{
						Prinelix.Terrain.World.ReplaceMap(_mapSlots[slot], editorMap);
						UpdateMapSlot(slot, editorMap);
						SetDirty();
					}
				}
			}
		}


		/// <summary>
		/// Enables Save and Load; Load runs the discard-and-reload prompt.
		/// </summary>
		private void SetDirty()
		{
			_isDirty = true;
			_viewPresenter.SaveButon.Enable(true);
			_viewPresenter.LoadButton.Enable(true);
		}

		/// <summary>
		/// Also clears the map preview.
		/// </summary>
		private void ResetDirty()
		{
			_isDirty = false;
			_viewPresenter.SaveButon.Enable(false);
			_viewPresenter.LoadButton.Enable(false);
			UpdateMapPreview(null);
		}
	}	
}
