/*
 * Holds everything CBubble needs to draw one bubble: the title key, needed and income resources,
 * extra sprites and hero types, texts and placement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class BubbleInfo
    {
        public string Title;
        public ResourceList NeedRes = new ResourceList();
        public ResourceList IncomeRes = new ResourceList();
        public List<Sprite> RequiredRes = new List<Sprite>();
        public List<E_PEOPLE_TYPE> Heroes = new List<E_PEOPLE_TYPE>();
        /// <summary>
        /// Screen point where the bubble is placed; while FollowGameObject is set, CBubble
        /// overwrites it every frame with that object's position.
        /// </summary>
        public Vector2 Position;
        public Sprite BigSprite;
        public GameObject FollowGameObject;
        public string AdditionalText;
        public string PostfixText;
        public bool RedTextDisabled;
        
        public BubbleInfo()
        {
        }

        /// <summary>
        /// Null arguments keep the field defaults, so this constructor never leaves the lists null;
        /// CBubble reads Heroes and RequiredRes without null checks.
        /// </summary>
        public BubbleInfo(string title, Vector2 position, ResourceList needRes = null, ResourceList incomeRes = null,
            List<E_PEOPLE_TYPE> heroes = null, Sprite bigSprite = null)
        {
            Title = title;
            Position = position;
            BigSprite = bigSprite;
            
            if (heroes != null)
            {
                Heroes = heroes;
            }
            
            if (needRes != null)
            {
                NeedRes = needRes;
            }

            if (incomeRes != null)
            {
                IncomeRes = incomeRes;
            }
        }
    }
}
