/*
 * Lists saves as instantiated buttons and shows a timed confirmation after a save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SwissArmyKnife;

public class SavePanel : Singleton<SavePanel>
{
		[Header ("Loading")]
		public GameObject NoSave;
		public GameObject SaveButton;
		public Transform Parent;
		[Header ("Saving")]
		public GameObject SaveFeedback;
		public float FeedbackDuration = 4;
		List<GameObject> _currentButtons = new List<GameObject> ();

		public void Start ()
		{
				// The panel and its feedback start hidden; Open fills the list but does not
				// activate the panel itself.
				SaveFeedback.SetActive (false);
				gameObject.SetActive (false);
		}

		public void Open ()
		{
				// Earlier buttons are destroyed before one is built for each save name, and NoSave
				// is shown only when there are no names.
				List<string> saveNames = Saves.AllNames;
				foreach (GameObject b in _currentButtons)
						Destroy (b);
				_currentButtons.Clear ();
				foreach (string name in saveNames) {
						GameObject currentButtonObj = Instantiate (SaveButton);
						currentButtonObj.transform.SetParent (Parent, false);
						currentButtonObj.GetComponent<SaveButton> ().SetText (name);
						_currentButtons.Add (currentButtonObj);
				}
				NoSave.SetActive (saveNames.Count == 0);
		}

		public void Close ()
		{
				gameObject.SetActive (false);
		}

		/// <summary>
		/// Started by Saves.Save, it shows the feedback for FeedbackDuration seconds and then hides
		/// it.
		/// </summary>
		public IEnumerator DisplayFeedback ()
		{
				SaveFeedback.SetActive (true); 
				yield return new WaitForSeconds (FeedbackDuration);
				SaveFeedback.SetActive (false);
		}
}
