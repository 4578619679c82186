using UnityEngine;

/// <summary>
/// Shows a button in the editor that calls the named method of the component.
/// </summary>
public class InspectorButtonAttribute : PropertyAttribute
{
    public readonly string MethodName;

    public InspectorButtonAttribute(string methodName)
    {
        MethodName = methodName;
    }
}
