/*
 * Heatmap selector button that displays its heatmap when toggled on. At Start, each of the
 * ecology, economy and social icons shows when the heatmap is that type or its weight at index 0,
 * 1 or 2 of _weightsDurabilities is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapButton : MonoBehaviour
{

    public Text _text;
    public Image _iconEcology;
    public Image _iconEconomy;
    public Image _iconSocial;
    public HeatmapType _heatmapType;

    public void Start()
    {
        HeatmapParameters parameters = HeatmapManager.Instance.GetParametersForType(_heatmapType);

        _iconEcology.gameObject.SetActive(_heatmapType == HeatmapType.Ecology || parameters._weightsDurabilities[0] != 0);
        _iconEconomy.gameObject.SetActive(_heatmapType == HeatmapType.Economy || parameters._weightsDurabilities[1] != 0);
        _iconSocial.gameObject.SetActive(_heatmapType == HeatmapType.Social || parameters._weightsDurabilities[2] != 0);
    }

    public void OnSelected(bool on)
    {
        if (on)
        {
            HeatmapManager.Instance.DisplayHeatmap(_heatmapType);
        }
    }

}
