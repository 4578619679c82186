/*
 * On awake, lights green alone when the red light faces more along world x than z, and red alone
 * otherwise; yellow always stays off.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour
{
    public Light _redLight;
    public Light _yellowLight;
    public Light _greenLight;

    // Use this for initialization
    void Awake()
    {
        if (Mathf.Abs(_redLight.transform.forward.x) > Mathf.Abs(_redLight.transform.forward.z))
        {
            _redLight.enabled = false;
            _yellowLight.enabled = false;
            _greenLight.enabled = true;
        }
        else
        {
            _redLight.enabled = true;
            _yellowLight.enabled = false;
            _greenLight.enabled = false;
        }
    }
}
