/*
 * Quits the application when its button is clicked.
 */
using UnityEngine;

public class UIButtonQuitApp : MonoBehaviour
{
    public void OnClicked()
    {
        Application.Quit();
    }
}
