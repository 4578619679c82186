using UnityEngine;
using UnityEngine.EventSystems;

namespace SwissArmyKnife
{
    /// <summary>
    /// Shows its tooltip, and its coins when not 0, on the tooltip canvas while the pointer is on it
    /// and it is enabled.
    /// </summary>
    public class TooltipObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string _tooltip;
        public int _coins;

        public void OnPointerEnter(PointerEventData eventData)
        {
            TooltipCanvas.Instance.Show(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            TooltipCanvas.Instance.Hide(this);
        }

        void OnDisable()
        {
            TooltipCanvas.Instance.Hide(this);
        }
    }
}
