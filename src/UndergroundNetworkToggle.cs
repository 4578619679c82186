/*
 * When its toggle turns on, selects this network type in the in-game interface and enters
 * underground mode; turning it off does nothing.
 */
using UnityEngine;

public class UndergroundNetworkToggle : MonoBehaviour {
    public UndergroundNetworkType _networktype;
    
    public void OnToggled(bool on) {
        if(on) {
            IngameInterface.Instance.SelectedNetworkType = _networktype;
            IngameInterface.Instance.OnUndergroundModeSelected();
        }
    }
}
