/*
 * A list entry that saves the current district, or loads the save whose id it holds; an empty id
 * loads nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveButton : MonoBehaviour
{
		[SerializeField]
		string _id;
		[SerializeField]
		Text _text;

		public void OnButtonSave ()
		{
				Saves.Save ();
		}

		public void SetText (string id)
		{
				_id = id;
				_text.text = id;
		}

		public void OnButtonLoad ()
		{
				if (string.IsNullOrEmpty (_id))
						return;
				Saves.LoadDistrict (_id);

		}
}
