/*
 * A Bubble that also holds an Image reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModuleBubble : Bubble
{
    public Image _image;
}
