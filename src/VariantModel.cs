/*
 * Shows one of a variant's child objects according to a Visibility value.
 */
using UnityEngine;

public class VariantModel : MonoBehaviour {
    public GameObject _model;
    public GameObject _ghost;
    public GameObject _phantom;

    private Visibility _visibility;
    public Visibility Visibility {
        get { return _visibility; }
        // Ghost and AlmostReal look the same here, showing only the ghost; Real shows the model
        // and the phantom, and Hidden shows nothing. _phantom may be null, but _model and _ghost
        // must be set.
        set {
            _visibility = value;
            switch (_visibility) {
                case Visibility.Hidden:
                    _ghost.SetActive(false);
                    _model.SetActive(false);
                    if (_phantom != null) _phantom.SetActive(false);
                    break;
                case Visibility.Ghost:
                case Visibility.AlmostReal:
                    _ghost.SetActive(true);
                    _model.SetActive(false);
                    if (_phantom != null) _phantom.SetActive(false);
                    break;
                case Visibility.Real:
                    _ghost.SetActive(false);
                    _model.SetActive(true);
                    if (_phantom != null) _phantom.SetActive(true);
                    break;
            }
        }
    }
}
