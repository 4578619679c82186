/*
 * Stores typed saves through a SaveStore on the same object: each save of type T is turned into
 * XML or JSON text, stored under a name and read back the same way. Static Load, Save and Remove
 * look up the singleton instance of S and call its internal methods. When no instance exists they
 * log an error and return default or false. The XML serializer is built once in AwakeSingleton, so
 * the format must be set before the object awakes.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using SwissArmyKnife;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// RequireComponent keeps a SaveStore on this object, which AwakeSingleton fetches with
/// GetComponent.
/// </summary>
[RequireComponent(typeof(SaveStore))]
public class Saves<T, S> : SingletonPersistent<S> where S : Saves<T, S>
{
    protected SaveStore _store;
    protected XmlSerializer _xmlSerializer;

    public enum Format { XML, JSON }
    [Tooltip("0 for XML, 1 for JSON (Enum + Generic bug in the inspector)")]
    public Format _format = Format.JSON;
    /// <summary>
    /// With no instance in the scene these return a fresh empty list rather than null.
    /// </summary>
    public static List<string> AllNames { get { return Instance != null ? Instance.GetAllNames() : new List<string>(); } }
    public static List<T> All { get { return Instance != null ? Instance.GetAll() : new List<T>(); } }

    public override void AwakeSingleton()
    {
        _store = GetComponent<SaveStore>();

        if (_format == Format.XML)
        {
            _xmlSerializer = new XmlSerializer(typeof(T));
        }
    }



    public void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
    }

    // List the names of all saves
    public List<string> GetAllNames()
    {
        return _store.SavesNames;
    }

    public List<T> GetAll()
    {
        List<string> allNames = GetAllNames();
        List<T> allSaves = new List<T>(allNames.Count);
        foreach (string saveName in allNames)
        {
            // Load is the static one, so each name is read through Instance with one store read
            // and one parse per save, and the result keeps the order of the names.
            allSaves.Add(Load(saveName));
        }
        return allSaves;
    }

    public static T Load(string name)
    {
        S singleton = Instance;
        // Unity's bool conversion of the object is false when it is null or destroyed.
        if (singleton)
            return singleton.InternalLoad(name);
        else
            Debug.LogError("Saves singleton not found");
        return default(T);
    }

    protected T InternalLoad(string name)
    {
        string content = _store.Load(name);
        switch (_format)
        {
            case Format.XML:
                {
                    return (T)_xmlSerializer.Deserialize(new StringReader(content));
                }

            case Format.JSON:
                {
                    return (JsonUtility.FromJson<T>(content));
                }
        }
        // A format other than XML or JSON falls through to default(T).
        return default(T);
    }

    public static bool Save(T save, string name)
    {
        S singleton = Instance;
        if (singleton)
            return singleton.InternalSave(save, name);
        else
            Debug.LogError("Saves singleton not found");
        return false;
    }

    private bool InternalSave(T save, string name)
    {
        string serializedString;
        switch (_format)
        {
            case Format.XML:
                {
                    using (StringWriter textWriter = new StringWriter())
                    {
                        _xmlSerializer.Serialize(textWriter, save);
                        serializedString = textWriter.ToString();
                    }
                    break;
                }

            case Format.JSON:
                {
                    serializedString = JsonUtility.ToJson(save);
                    break;
                }
            default:
                return false;
        }


        // The store overwrites any save of the same name, and returns false if writing the file
        // fails.
        bool success = _store.CreateOrOverride(name, serializedString);

        if (success)
        {
            Refresh();
        }

        return success;
    }



    // Remove a save game by its name
    public static bool Remove(string name)
    {
        S singleton = Instance;
        if (singleton)
            return singleton.InternalRemove(name);
        else
            Debug.LogError("Saves singleton not found");
        return false;
    }

    protected bool InternalRemove(string name)
    {
        return _store.Remove(name);
    }
}
