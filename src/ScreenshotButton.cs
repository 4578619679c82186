/*
 * Captures the screen to a numbered PNG in a Screenshots folder under the persistent data path,
 * waits for the file to appear, then asks the system to open it.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Diagnostics;

public class ScreenshotButton : MonoBehaviour
{ 
		public void OnClicked ()
		{
				StartCoroutine (SaveScreenshot ());
		}

		private IEnumerator SaveScreenshot ()
		{
				// The number is kept in PlayerPrefs and padded to three digits, so 7 gives
				// Screenshot_007.png; it is increased after each attempt whether or not the file
				// appeared.
				int iScreenshotNumber = PlayerPrefs.GetInt ("ScreenshotNumber", 1);

				string strFilePathAndName = Application.persistentDataPath + "/Screenshots/Screenshot_" + iScreenshotNumber.ToString ("D3") + ".png";

				
				try {
						if (!Directory.Exists (Application.persistentDataPath + "/Screenshots"))
							Directory.CreateDirectory (Application.persistentDataPath + "/Screenshots");
						Application.CaptureScreenshot (strFilePathAndName);
						UnityEngine.Debug.Log ("Storing screenshot at " + strFilePathAndName);
				} catch (Exception e) {
						UnityEngine.Debug.LogException (e);
				}

				int iSecurityCounter = 0;
				// Checks once per frame and gives up after about 1000 frames.
				while (!File.Exists (strFilePathAndName) && iSecurityCounter++ < 1000)
						yield return null;
				if (iSecurityCounter < 1000) {
						try {
								Process.Start ("file://" + strFilePathAndName);
						} catch (Exception e) {
								UnityEngine.Debug.LogException (e);
						}
				} else {
						UnityEngine.Debug.LogError ("Screenshot not saved after 1000 frames");
				}
				PlayerPrefs.SetInt ("ScreenshotNumber", iScreenshotNumber + 1);
		}
}
