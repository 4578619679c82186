/*
 * Loads the next scene in build order, or a scene named by the caller.
 */
using UnityEngine;

public class UIButtonStartApp : MonoBehaviour
{
    public void OnClicked()
    {
        Application.LoadLevel(Application.loadedLevel + 1);
    }

    public void LaunchNamedLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }
}
