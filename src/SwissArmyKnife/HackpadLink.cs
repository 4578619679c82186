/*
 * Component with one public string, _link, editable in the Inspector.
 */
using UnityEngine;

namespace SwissArmyKnife
{
    public class HackpadLink : MonoBehaviour
    {
        public string _link;
    }
}
