/*
 * A serializable module entry with a minimum and a maximum, the maximum defaulting to 10.
 */
using UnityEngine;



[System.Serializable]
public class ModuleInfo {
	public Module _module;
	public int _min;
	public int _max = 10;
}
