/*
 * Animates a Vortex image effect on this object to swirl the screen up before a scene load and
 * unwind it afterwards. TransitionTo starts the swirl. When the swirl peaks, a static flag is set
 * and the scene loads, so the new scene's instance starts fully swirled and unwinds to zero. The
 * UI camera is shown only while the swirl is zero.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class TransitionVortex : MonoBehaviour
{
    public Camera _uiCam;

    const float MAX_ANGLE = 1000f;

    public static float TRANSITION_TIME = 0.5f;
    private TransitionState _state;
    private float _swirliness;

    /// <summary>
    /// This is static so it survives the scene load; Start of the next instance reads it and clears
    /// it.
    /// </summary>
    private static bool _vortexAtStart;

    private enum TransitionState
    {
        Inactive,
        TransitionIn,
        TransitionOut,
        Max
    }

    // Use this for initialization
    void Start()
    {
        if (_vortexAtStart)
        {
            _state = TransitionState.TransitionIn;
            this.Swirliness = 1f;
            _vortexAtStart = false;
        }
        else
            this.Swirliness = 0f;

        IndexOfLevelToLoadAfterEffect = null;
    }

    public int? IndexOfLevelToLoadAfterEffect { get; set; }

    float Swirliness
    {
        get { return _swirliness; }
        set
        {
            // Clamping yields exactly 0 or 1 at the ends, so the exact checks in Update are
            // reached; a value of 0.5 gives an angle of 500.
            _swirliness = Mathf.Clamp01(value);
            Vortex vortexEffect = GetComponent<Vortex>();
            if (_swirliness == 0f)
            {
                vortexEffect.enabled = false;
                _uiCam.enabled = true;
            }
            else
            {
                vortexEffect.enabled = true;
                vortexEffect.angle = (_swirliness) * MAX_ANGLE;
                _uiCam.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (_state)
        {
            case TransitionState.TransitionIn:
                {
                    // Each second moves the swirl by 1 / TRANSITION_TIME, so a full ramp takes
                    // TRANSITION_TIME seconds, 0.5 by default.
                    this.Swirliness -= Time.deltaTime / TRANSITION_TIME;

                    if (Swirliness == 0)
                        _state = TransitionState.Inactive;
                }
                break;
            case TransitionState.TransitionOut:
                {
                    this.Swirliness += Time.deltaTime / TRANSITION_TIME;

                    if (Swirliness == 1)
                    {
                        // Update ignores Max, so with no scene index set the screen stays swirled.
                        _state = TransitionState.Max;
                        if (IndexOfLevelToLoadAfterEffect.HasValue)
                        {
                            _vortexAtStart = true;
                            UnityEngine.SceneManagement.SceneManager.LoadScene(IndexOfLevelToLoadAfterEffect.Value);
                        }
                    }
                }
                break;
        }
    }

    public void TransitionTo(int sceneIndex)
    {
        _state = TransitionState.TransitionOut;
        this.Swirliness = 0f;
        IndexOfLevelToLoadAfterEffect = sceneIndex;
    }
}
