/*
 * Holds a color and sends an OnColorChanged message to every subscribed object each time the color
 * is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SwissArmyKnife
{
		public class ColorPickerGroup : MonoBehaviour
		{
				[Tooltip("The current color")][SerializeField] Color _color;

				List<GameObject> _subscribers;
		  

				public Color color {
						get {
								return _color;
						}
						set {
								_color = value;
								if (_subscribers != null) {
										// Destroyed subscribers are dropped before the message.
										_subscribers.RemoveAll (gO => gO == null);
										foreach (GameObject gO in _subscribers) {
												gO.SendMessage ("OnColorChanged", _color, SendMessageOptions.DontRequireReceiver);
										}
								}
						}
				}

				/// <summary>
				/// The list is created on the first subscription and duplicates are not checked, so
				/// an object added twice gets each message twice.
				/// </summary>
				public void CallMeIfColorChanges (GameObject subscriber)
				{
						if (_subscribers == null)
								_subscribers = new List<GameObject> ();
						_subscribers.Add (subscriber);
				}

		}
}
