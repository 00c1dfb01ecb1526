/*
 * Runs the profile screen. Each time its Panel opens, profiles failing CheckProfile are deleted,
 * the remaining names fill the slot buttons by index, and the loaded profile is selected again.
 * The buttons then load, delete or create profiles through the profile manager, and errors are
 * reported in MessagePanel. Until a profile is loaded, Escape is ignored and the close button is
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game {
	public class ProfilesPanel : MonoBehaviour {
		public Panel CreateProfilePanel;
		public Panel GameModePanel;
		public Button CreatePanelCancelButton;
		public Button CreatePanelOkButton;
		public Button DeleteButton;
		public Button CreateButton;
		public Button ClosePanelButton;
		public Panel MessagePanel;
		public InputField InputField;
		public Text MessageField;
		/// <summary>
		/// CreateNewProfile refuses to add a profile once this many names exist.
		/// </summary>
		private const int MaxProfilesCount = 6;
		private List<ProfilePlayerName> ProfileNameButtons;
		private Panel _self;
		private CProfileManager _profileManager;
		private TextReplaceController _textReplaceController;
		private string _userNameAcceptedChars;
		private ProfilePlayerName _selectedProfile;

		private void Awake() {
			_profileManager = GameController.Instance.GetProfileManager();
			_textReplaceController = GameController.Instance.GetTextReplaceController();
			_self = GetComponent<Panel>(); 
			_userNameAcceptedChars = _textReplaceController.GetTextByKey("UserNameAcceptedChars");
			InputField.onValidateInput += OnValidateInput;
			InputField.onValueChanged.AddListener(OnTextChange);
			ProfileNameButtons = GetComponentsInChildren<ProfilePlayerName>().ToList();
			_self.OnPanelOpened.AddListener(ReloadPanelData);
		}

		private void Start() {
			if (_profileManager.IsProfileLoaded) {
				_self.Close();
				return;
			}
		}

		private void ReloadPanelData() {
			// удаление InvalidProfiles
			var invalidProfiles = _profileManager.CommonGameData.ProfileNames.FindAll(
				profileName => !_profileManager.CheckProfile(profileName));
			// Profiles failing CheckProfile are deleted before the slots are filled, and their
			// names are reported at the end.
			invalidProfiles.ForEach(profileName => {
					_profileManager.DeleteProfile(profileName);
				}
			);

			// установка сохранений и удаление пустых кнопок
			var profilesName = _profileManager.CommonGameData.ProfileNames;
			for (var i = 0; i < ProfileNameButtons.Count; i++) {
				var button = ProfileNameButtons[i];
				// Reloads happen repeatedly, so old click listeners are cleared to keep one
				// selection handler per slot.
				button.OnClicked.RemoveAllListeners();
				button.SetSelected(false);
				// Slots past the name count are blanked and disabled. With 2 names and 6 slots,
				// slots 2 to 5 go blank.
				if (i >= profilesName.Count) {
					button.ProfileName = "";
					button.SetInteractable(false);
				} else {
					button.ProfileName = profilesName[i];
					button.SetInteractable(true);
					// button is declared inside the loop, so each closure selects its own slot.
					button.OnClicked.AddListener(() => {
							SetProfileSelected(button);
						}
					);
				}
			}

			SelectActiveProfile();

			SetButtonsAvailability();

			InputField.text = "";

			// A purge report takes precedence. Only when nothing was purged and no profiles remain
			// does the create dialog open by itself.
			if (invalidProfiles.Count > 0) {
				ActivateMessagePanel("ErrorSaveGameMessageSeveral", string.Join(",", invalidProfiles));
			} else {
				if (_profileManager.CommonGameData.ProfileNames.Count == 0) {
					ActivateCreatePanel(true);
				}
			}
		}

		/// <summary>
		/// Returning '\0' makes the InputField reject the character, so anything missing from the
		/// localized UserNameAcceptedChars list is dropped.
		/// </summary>
		private char OnValidateInput(string input, int charIndex, char addedChar) {
			if (addedChar == 'l') {
				addedChar = 'I';
			} //нельзя использовать l в качестве заглавной I

			return _userNameAcceptedChars.IndexOf(addedChar) >= 0 ? addedChar : '\0';
		}

		private void SetButtonsAvailability() {
			// Create stays enabled while any slot is blank, and Delete needs a selection. The
			// close button and Escape both wait until a profile is loaded.
			CreateButton.interactable = ProfileNameButtons.Any(b => string.IsNullOrEmpty(b.ProfileName));
			DeleteButton.interactable = _selectedProfile != null;
			ClosePanelButton.interactable = _profileManager.IsProfileLoaded;
			_self.IsIgnoreEsc = !_profileManager.IsProfileLoaded;
		}

		private void SetProfileSelected(ProfilePlayerName profileNameObject) {
			_selectedProfile?.SetSelected(false);
			_selectedProfile = profileNameObject;
			_selectedProfile.SetSelected(true);
			SetButtonsAvailability();
		}

		public void ActivateCreatePanel(bool isActivate) {
			if (isActivate) {
				CreateProfilePanel.Open();
				// OK starts disabled, but setting the default name below fires onValueChanged, so
				// OnTextChange re-enables OK if that name is free.
				CreatePanelOkButton.interactable = false;
				InputField.ActivateInputField();
				InputField.text = _textReplaceController.GetTextByKey("default_profile");
				var isProfileExist = _profileManager.CommonGameData.ProfileNames.Count > 0;
				// With no profiles yet, the dialog can be left neither by Cancel nor by Escape.
				CreatePanelCancelButton.interactable = isProfileExist;
				CreateProfilePanel.IsIgnoreEsc = !isProfileExist;
			} else {
				CreateProfilePanel.IsIgnoreEsc = false;
				InputField.text = "";
				CreateProfilePanel.Close();
			}
		}

		public void OnTextChange(string value) {
			// The comparison ignores case under the current culture, so with "Bob" saved, typing
			// "bob" keeps OK disabled.
			var isTaken = _profileManager.CommonGameData.ProfileNames.Find(profileName =>
					string.Equals(profileName, value, StringComparison.CurrentCultureIgnoreCase)) !=
			              null;
			CreatePanelOkButton.interactable = value.Length > 0 && !isTaken;
		}

		public void CreateNewProfile() {
			if (InputField.text.Length == 0 || _profileManager.CommonGameData.ProfileNames.Count >= MaxProfilesCount) { //запрет на создание больше 6 профилей
				return;
			}

			//проверка на существование профиля с таким же названием
			if (_profileManager.CommonGameData.ProfileNames.Find(profileName =>
					string.Equals(profileName, InputField.text, StringComparison.CurrentCultureIgnoreCase)) != null) {
				ActivateMessagePanel("ErrorProfileTaken");
				return;
			}

			var newProfileIsCreated = _profileManager.CreateProfile(InputField.text);
			ActivateCreatePanel(false);
			// On success the new profile leads straight to game mode selection. The create dialog
			// was closed in either case.
			if (newProfileIsCreated) {
				_self.Close();
				GameModePanel.Open();
			} else {
				// The panel is closed first so that reloading reopens nothing stale before the
				// error message is shown; without a loaded profile it stays open to pick or create one.
				if (_profileManager.IsProfileLoaded)
					_self.Close();
				ReloadPanelData();
				ActivateMessagePanel("ErrorProfileCreation");
			}
		}

		public void ActivateSelectedProfile() {
			if (_selectedProfile == null) {
				return;
			}

			// Choosing the profile that is already loaded only closes the panel, without loading
			// it again.
			if (_profileManager.IsProfileLoaded && _selectedProfile.ProfileName == _profileManager.CurrentProfileName) {
				_self.Close();
				return;
			}
			// A profile that fails to load is reported and then deleted, which also rebuilds the
			// slots.
			if (!TryLoadProfile(_selectedProfile.ProfileName)) {
				ActivateMessagePanel("ErrorSaveGameMessageSingle", _selectedProfile.ProfileName);
				DeleteSelectedProfile();
			} else {
				_self.Close();
			}
		}

		public void DeleteSelectedProfile() {
			_profileManager.DeleteProfile(_selectedProfile.ProfileName);
			ReloadPanelData();
		}

		private void SelectActiveProfile() {
			// With a profile loaded, its slot is found by exact name and highlighted. Otherwise
			// the selection is dropped.
			if (_profileManager.IsProfileLoaded) {
				SetProfileSelected(
					ProfileNameButtons.Find(b => b.ProfileName == _profileManager.CurrentProfileName));
			} else {
				_selectedProfile = null;
			}
		}

		private void ActivateMessagePanel(string message, string param = "") {
			MessagePanel.Open();
			MessageField.text = param == ""
				? _textReplaceController.GetTextByKey(message)
				: _textReplaceController.GetTextWithParameter(message, param);
		}

		private bool TryLoadProfile(string profileName) {
			var result = _profileManager.LoadProfile(profileName);
			GameController.Instance.SetDefaultCursor();
			return result == READ_PROFILE_RESULT.READ_SUCCESS;
		}
	}
}
