/*
 * A panel for picking one bonus from a fixed number of slots. Open fills the slot icons and
 * disables the confirm button, Select marks one slot and shows its description, and
 * ConfirmSelection passes the chosen item to OnSelectionConfirmed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BonusSelectPanel : Panel
    {
        public delegate void SelectionConfirmedDelegate(BonusItem selectedItem);

        public List<Button> ChoiceButtons;
        public Text Description;
        public Button SelectButton;

        public SelectionConfirmedDelegate OnSelectionConfirmed;
        private List<BonusItem> _choices;
        private BonusItem _selectedItem;
        /// <summary>
        /// Loaded on the first Open and reused afterwards.
        /// </summary>
        private string _baseDescription;

        public void Open(List<BonusItem> choices)
        {
            if (String.IsNullOrEmpty(_baseDescription))
            {
                _baseDescription = GameController.Instance.GetTextReplaceController().GetTextByKey("NewBonusMessage");
            }

            // The panel stays closed unless there is exactly one choice per button.
            if (choices.Count != ChoiceButtons.Count)
            {
                Debug.LogError("Trying to open BonusSelectPanel, but number of choices != num of slots");
                return;
            }

            _choices = choices;
            for (int i = 0; i < _choices.Count; i++)
            {
                ChoiceButtons[i].GetComponent<Image>().sprite = _choices[i].InterfaceIcon;
            }

            Open();
            Description.text = _baseDescription;
            // Confirming stays disabled until Select picks an item.
            SelectButton.interactable = false;
        }

        public void Select(int i)
        {
            for (int j = 0; j < ChoiceButtons.Count; j++)
            {
                // The first child of every button is shown except on the selected one, so choosing
                // slot 1 of 3 hides that child only on button 1.
                ChoiceButtons[j].transform.GetChild(0).gameObject.SetActive(i != j);
            }
            _selectedItem = _choices[i];
            Description.text = GameController.Instance.GetTextReplaceController().GetTextByKey(_selectedItem.DescriptionKey);
            SelectButton.interactable = true;
        }

        public void ConfirmSelection()
        {			
            if (OnSelectionConfirmed == null)
            {
                Debug.LogError("OnSelectionConfirmed delegate is not set");
                return;
            }

            // Closed before the handler is invoked, so the handler can reopen the panel for the
            // next pending bonus.
            Close();
            OnSelectionConfirmed.Invoke(_selectedItem);
        }
    }
}
