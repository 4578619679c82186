using UnityEngine;
using UnityEngine.UI;

namespace SwissArmyKnife
{
    /// <summary>
    /// Displays the tooltip of the object under the pointer.
    /// </summary>
    public class TooltipCanvas : Singleton<TooltipCanvas>
    {
        public GameObject _panel;
        public Text _text;
        public GameObject _coinsGroup;
        public Text _coinsText;

        /// <summary>
        /// Null when the pointer is on no tooltip object.
        /// </summary>
        public TooltipObject CurrentObject { get; private set; }

        public void Show(TooltipObject tooltipObject)
        {
            CurrentObject = tooltipObject;
            _text.text = tooltipObject._tooltip;
            _coinsGroup.SetActive(tooltipObject._coins != 0);
            _coinsText.text = "" + tooltipObject._coins;
            _panel.SetActive(true);
        }

        /// <summary>
        /// Only the object shown hides the canvas, so leaving an object after entering another keeps
        /// the new tooltip.
        /// </summary>
        public void Hide(TooltipObject tooltipObject)
        {
            if (CurrentObject != tooltipObject)
            {
                return;
            }
            CurrentObject = null;
            _panel.SetActive(false);
        }
    }
}
