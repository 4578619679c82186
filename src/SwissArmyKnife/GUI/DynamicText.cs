/*
 * Shows, in this object's Text, a string read by reflection from a public field or property of a
 * named component on another GameObject. The text is set on Start, every Update, or whenever
 * SetValue is called. Awake resolves the component and member once and caches them, and SetValue
 * reads them each time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace SwissArmyKnife.GUI
{
    [RequireComponent (typeof (Text))]
    public class DynamicText : MonoBehaviour
    {
        public GameObject Source;
        public string SourceComponentName;
        public string SourcePropertyName;
        public bool IsField;

        public bool SetValueOnStart;
        public bool SetValueOnUpdate;

        Text _text;
        Component _component;
        PropertyInfo _propInfo;
        FieldInfo _fieldInfo;

        void Awake()
        {
            _text = GetComponent<Text>();

            // If the component isn't found, Awake returns here and neither member is cached.
            _component = Source.GetComponent(SourceComponentName);
            if (_component == null)
            {
                Debug.LogWarning("DynamicText: Component not found");
                return;
            }

            if (IsField)
            {
                // Looking up by name alone finds public members only.
                _fieldInfo = _component.GetType().GetField(SourcePropertyName);
                if (_fieldInfo == null)
                {
                    Debug.LogWarning("DynamicText: Property not found");
                }
            }
            else
            {
                _propInfo = _component.GetType().GetProperty(SourcePropertyName);
                if (_propInfo == null)
                {
                    Debug.LogWarning("DynamicText: Property not found");
                }
            }
        }

        void Start ()
        {
            if (SetValueOnStart)
            {
                SetValue();
            }
        }
	
        void Update ()
        {
            if (SetValueOnUpdate)
            {
                SetValue();
            }
        }

        public void SetValue()
        {
            if (IsField)
            {
                // The value is cast to string, so the member must hold a string.
                _text.text = (string)_fieldInfo.GetValue(_component);
            }
            else
            {
                _text.text = (string)_propInfo.GetValue(_component, null);
            }
        }
    }
}
