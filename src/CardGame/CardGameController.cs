using System.Collections;
using System.Collections.Generic;
using game;
using UnityEngine;

namespace CardGame
{
    /// <summary>
    /// The card game: deals its cards face down, each sprite on two of them; two cards opened are compared once
    /// they have flipped, a matching pair is taken off and a wrong pair turned back. When every pair is off, the
    /// result panel shows the game's result.
    /// </summary>
    public class CardGameController : MonoBehaviour
    {
        public Sprite[] Sprites;
        public MinigameResult ResultPanel;

        private Card _openCard;
        private int _pairsLeft;
        private int _tries;
        private float _startTime;

        void Start()
        {
            Card[] cards = GetComponentsInChildren<Card>();
            List<Sprite> deck = new List<Sprite>();
            for (int i = 0; i < cards.Length / 2; i++)
            {
                deck.Add(Sprites[i]);
                deck.Add(Sprites[i]);
            }

            foreach (Card card in cards)
            {
                int index = Random.Range(0, deck.Count);
                card.SetCard(this, deck[index]);
                deck.RemoveAt(index);
            }

            _pairsLeft = cards.Length / 2;
            _startTime = Time.time;
        }

        /// <summary>
        /// A card opened; every second one is compared with the one before it after its flip time.
        /// </summary>
        public void ClickOn(Card card, float time)
        {
            if (_openCard == null)
            {
                _openCard = card;
                return;
            }

            StartCoroutine(ComparePair(_openCard, card, time));
            _openCard = null;
        }

        private IEnumerator ComparePair(Card first, Card second, float time)
        {
            yield return new WaitForSeconds(time);
            _tries++;
            if (!Card.IsSpriteEqual(first, second))
            {
                first.Hide();
                second.Hide();
                yield break;
            }

            first.Off();
            second.Off();
            _pairsLeft--;
            if (_pairsLeft == 0)
            {
                ResultPanel.Show(new MinigameGameData
                {
                    Type = MINIGAME_TYPE.MG_CARDS,
                    Win = true,
                    Medal = 1,
                    LevelTime = Time.time - _startTime,
                    Counter1 = _tries
                });
            }
        }
    }
}
