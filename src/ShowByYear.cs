/*
 * On Start, shows or hides its object using the flag of the first year found in the active scene's
 * name, checked in the order 1850, 1950, 1970, 2000; menu scenes use the 1970 flag, and unmatched
 * scenes keep their current state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowByYear : MonoBehaviour
{
		public bool ShowIn1850 = true;
		public bool ShowIn1950 = true;
		public bool ShowIn1970 = true;
		public bool ShowIn2000 = true;
	
		void Start ()
		{

				string currentLevel = SceneManager.GetActiveScene ().name;
				if (currentLevel.Contains ("1850")) {
						gameObject.SetActive (ShowIn1850);
				} else if (currentLevel.Contains ("1950")) {
						gameObject.SetActive (ShowIn1950);
				} else if (currentLevel.Contains ("1970") || currentLevel.Contains ("Menu")) {
						gameObject.SetActive (ShowIn1970);
				} else if (currentLevel.Contains ("2000")) {
						gameObject.SetActive (ShowIn2000);
				}
		}
}
