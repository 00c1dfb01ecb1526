/*
 * Character gallery screen: each holder's button opens the overview panel with that character's
 * description, and Escape returns to the main menu with extras opened.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace game
{
    public class CharactersScene : MonoBehaviour
    {
        public Panel CharacterOverviewPanel;
        public Text CharacterOverviewText;
        
        void Awake()
        {
            // Holders are gathered once in Awake, and the first Button under each holder gets the
            // listener.
            var charactersItemHolders = (from characterItemHolder in GetComponentsInChildren<CharacterItemHolder>() 
                select characterItemHolder).ToList();

            foreach (var charactersItemHolder in charactersItemHolders)
            {
                charactersItemHolder.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    CharacterOverviewText.text = charactersItemHolder.GetDescription();
                    CharacterOverviewPanel.Open();
                });
            }
        }

        private void Update()
        {
            // While the overview panel is current, Escape is not handled here.
            if (CharacterOverviewPanel.IsCurrent)
            {
                return;
            }
            
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CMainMenuScene.OpenExtrasOnLoad = true;
                GameController.Instance.GetSceneManager().MoveToScene("MainMenuScene", true);
            }
        }
    }
}
