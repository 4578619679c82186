/*
 * Keeps its Image tinted with the group's color: it copies the color on Start, then subscribes so
 * the group's OnColorChanged message updates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SwissArmyKnife
{
		[RequireComponent(typeof(Image))]
		public class ColorBox : MonoBehaviour
		{
				[Tooltip("The color picker group script")][SerializeField] ColorPickerGroup _colorPickerGroup;

				void Start ()
				{
						GetComponent<Image> ().color = _colorPickerGroup.color;
						_colorPickerGroup.CallMeIfColorChanges (gameObject);
				}

				void OnColorChanged (Color color)
				{
						GetComponent<Image> ().color = color;
				}
		}
}
