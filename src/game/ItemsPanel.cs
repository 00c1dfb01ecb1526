/*
 * Base for UI panels whose image items react to hover and click with one shared floating tip. A
 * subclass registers child names with target lists through AddGroup, then calls PanelAwake, which
 * fills each list from that child's Image components, grabs the "Tip" child, hides it and makes
 * the first group the indexed Items list. Pointer callbacks map an Image to its position in Items
 * and pass that index to the virtual Panel hooks. Enable work reaches PanelOnEnable from Start the
 * first time and from OnEnable afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public abstract class ItemsPanel : MonoBehaviour
    {
        public float itemSize;

        protected List<Image> Items;
        protected List<Text> TipTexts = new List<Text>();

        protected GameObject Tip;
        protected bool isFirstEnable = true;

        /// <summary>
        /// Index of the last hovered item. Moving to a different index hides the tip and fires the
        /// exit hook first. Because it starts at 0, a first hover on item 0 skips that step.
        /// </summary>
        private int lastIndex = 0;

        /// <summary>
        /// Pairs of child transform name and the list to fill from it. AddGroup must run before
        /// PanelAwake, which consumes and then empties this list.
        /// </summary>
        private List<KeyValuePair<string, List<Image>>> GroupsAndNames =
            new List<KeyValuePair<string, List<Image>>>();

        protected void AddGroup(string name, List<Image> group)
        {
            GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
        }

        protected void PanelAwake()
        {
            foreach (var pair in GroupsAndNames)
            {
                var child = transform.Find(pair.Key);
                if (child != null)
                {
                    pair.Value.AddRange(child.GetComponentsInChildren<Image>());
                }
            }

            var tip = transform.Find("Tip");
            // The panel must have a child named "Tip", since the OnMouseExit call below uses Tip
            // without a null check.
            Tip = tip.gameObject;
            TipTexts.AddRange(tip.GetComponentsInChildren<Text>());
            OnMouseExit();

            if (GroupsAndNames.Count > 0)
            {
                // getIndexByImage searches only the first registered group. Images in later groups
                // give -1 and are ignored by the pointer handlers. With no group added, Items
                // stays null and no pointer handler can run.
                Items = GroupsAndNames[0].Value;
            }

            // After clearing, a second PanelAwake call adds no group images and leaves Items
            // unchanged.
            GroupsAndNames.Clear();
        }

        private void OnEnable()
        {
            // Unity calls OnEnable before Start on first activation, so that call is skipped and
            // Start does the first PanelOnEnable.
            if (isFirstEnable) return;
            
            PanelOnEnable();
        }

        private void Start()
        {
            isFirstEnable = false;
            PanelOnEnable();
        }

        public void OnMouseExitImage()
        {
            OnMouseExit();
            PanelOnMouseExit();
        }

        public void OnMouseDownImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0) return;
            PanelOnMouseDown(index);
        }

        public void OnMouseOverImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0) return;
            if (lastIndex != index)
            {
                OnMouseExit();
            }
            ShowTip(curent.transform.position);
            PanelOnMouseOver(index);

            lastIndex = index;
        }

        private int getIndexByImage(Image image)
        {
            for (int i=0; i < Items.Count; i++)
            {
                if (Items[i] == image)
                    return i;
            }

            return -1;
        }

        internal virtual void ShowTip(Vector3 position)
        {
            if (Tip == null) return;
            Tip.transform.position = position;
            Tip.gameObject.SetActive(true);
        }

        internal virtual void OnMouseExit()
        {
            Tip.gameObject.SetActive(false);
            PanelOnMouseExit();
        }

        internal virtual void PanelOnEnable()
        {
        }
        
        internal virtual void PanelOnMouseOver(int index)
        {
        }

        internal virtual void PanelOnMouseDown(int index)
        {
        }

        internal virtual void PanelOnMouseExit()
        {
        }
    }
}
