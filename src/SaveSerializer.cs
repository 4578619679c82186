/*
 * Declares an empty singleton component with no behaviour of its own.
 */
using UnityEngine;
using System.Xml.Serialization;
using SwissArmyKnife;
using UnityEngine.Events;
using System.Security;

public class SaveSerializer : Singleton<SaveSerializer>
{

}
