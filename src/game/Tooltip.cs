/*
 * Shows a bubble titled tooltipTitle at this object's position while the mouse hovers, using the
 * IMouseEvents component on this same object. ShowManually instead shows the bubble for a fixed
 * number of seconds. Both paths show and hide it through CLevelController.Instance.Bubble.
 */
using System.Collections;
using Interactable;
using UnityEngine;

namespace game
{
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] protected string tooltipTitle;

        public void ShowManually(float timeToShow)
        {
            // Unity cannot start a coroutine on an inactive object, so a tooltip that is inactive
            // in the hierarchy ignores the request.
            if (gameObject.activeInHierarchy)
                StartCoroutine(ShowBubbleCoroutine(timeToShow));
        }

        void Awake()
        {
            var mouseEvents = GetComponent<IMouseEvents>();
            // Without IMouseEvents the error is logged and hovering never shows the bubble, but
            // ShowManually still works.
            if (mouseEvents == null)
            {
                Debug.LogError(gameObject.name + "::Tooltip - missing component implementing IMouseEvents interface!");
                return;
            }

            mouseEvents.OnMouseEnterInteraction.AddListener((() => { MouseEnter(); }));
            mouseEvents.OnMouseExitInteraction.AddListener((() => { MouseExit(); }));
        }

        private IEnumerator ShowBubbleCoroutine(float showTime)
        {
            var time = showTime;
            MouseEnter();
            // Counts down scaled frame time, so with timeToShow 2 the bubble stays up for about 2
            // seconds of game time.
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }

            MouseExit();
        }

        private void MouseEnter()
        {
            BubbleInfo bubbleInfo = new BubbleInfo(tooltipTitle, transform.position, null, null,
                null, null);
            
            CLevelController.Instance.Bubble.ShowBubble(bubbleInfo);
        }

        private void MouseExit()
        {
            CLevelController.Instance.Bubble.HideBubble();
        }
    }
}
