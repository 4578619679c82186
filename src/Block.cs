using System.Collections.Generic;
using SwissArmyKnife;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Grid cell of a district; its parity of line and row decides whether it is a crossing, a road or
/// buildable terrain.
/// </summary>
public class Block : MonoBehaviour {

	public int Line	{ get; private set; }
	public int Row	{ get; private set; }
	public Construction Construction { get; set; }
	public BlockType Type { get; set; }
	public Node PedestrianNode { get; set; }
	public float[] IdealAccessTimePerCityConnection { get; set; }
	public float[] CumulatedAccessTimePerCityConnection { get; set; }
	public float[] AccessibilityPerMostionStyle { get; set; }
	public int SpentCash { get; set; }
	private District _district;
	public Image _heatMapBackground;
	public Text _heatMapLetter;
	public Texture2D _heatMapGradient;
	private float _lastValue;
	private bool _lastInvalid;
	public string _debugString;
	public Image _firstBubble;
	private List<Image> _bubbles;
	public GameObject _illegalSign;
	public GameObject _cashGroup;
	public Text _cashAmount;

	public bool _narrowStreet;


	public void Intialize(District district, int line, int row) {
		Line = line;
		Row = row;
		_district = district;

		// Parities sum to 0, 1 or 2, so the three cases cover every line and row; e.g. line 3, row
		// 4 gives 1, a road.
		switch (line % 2 + row % 2) {
		case 0: // Even line AND even row
			Type = BlockType.XRoad;
			break;
		case 1: // Odd line XOR odd row
			Type = BlockType.Road;
			break;
		case 2: // Odd line AND odd row
			Type = BlockType.Terrain;
			break;
		}

		_bubbles = new List<Image>();
		_bubbles.Add(_firstBubble);
		// One slot per motion style.
		AccessibilityPerMostionStyle = new float[(int)MotionStyle.Count];
	}



	/// <summary>
	/// Displays the color in the center of the tile, and depending on the value the card and text on the tile.
	/// </summary>
	/// <param name="value">Value between 0 and 1, where 0 stands for minimal accessibility (for example) and 1 for maximal</param>
	/// <param name="invalid">If the heatmap should be invisible</param>
	public void DisplayValue01(float value, bool invalid = false) {
		if(_heatMapBackground == null) {
			return;
		}

		// Clamping keeps the gradient lookup and the letter index inside their ranges.
		value = Mathf.Clamp01(value);
		int pixelInScale = Mathf.RoundToInt((_heatMapGradient.width - 1) * value);
		// Colour-blind mode reads the bottom row of the gradient, otherwise the top row.
		int line = IngameInterface.ColorBlindMode ? 0 : _heatMapGradient.height - 1;
		Color newColor  = _heatMapGradient.GetPixel(pixelInScale, line);
		Color defaultColor = _heatMapBackground.color;
		// Keeps the prefab's transparency so only the hue follows the value.
		newColor.a = defaultColor.a;

		_heatMapBackground.color = newColor;
		_heatMapBackground.gameObject.SetActive(!invalid);

		// Value times four picks the grade: 0 to 0.25 gives D, 0.75 and up gives A; the 3.99 cap
		// stops a value of 1 indexing past A.
		_heatMapLetter.text = "" + "DCBA"[Mathf.FloorToInt(Mathf.Clamp(value * 4f, 0f, 3.99f))];

		_debugString += "value = " + value + ", color = " + newColor + ", tex = " + _heatMapLetter.text + "\n";
		// Remembered so the colour can be redrawn when colour-blind mode changes, and an invalid
		// plot stays hidden when the maps are shown again.
		_lastValue = value;
		_lastInvalid = invalid;
		HideCash();
	}



	public void DisplayColor(Color color) {
		color.a = _heatMapBackground.color.a;
		_heatMapBackground.color = color;
	}



	public void OnIllegallyTargeted(bool trueOrFalse) {
		if (_illegalSign != null) {
			_illegalSign.SetActive(trueOrFalse);
		}
	}



	/// <summary>
	/// Empty plots are always legal; an existing construction blocks only when marked DontDestroy
	/// or DontDestroyOrModify.
	/// </summary>
	public bool IsItLegalToBuildHere() {
		bool legal = Construction == null ||
					 (Construction._legalStatus != LegalStatus.DontDestroy &&
					  Construction._legalStatus != LegalStatus.DontDestroyOrModify);
		return legal;
	}



	public void ShowHeatmap(bool show) {
		if(_heatMapBackground != null) {
			_heatMapBackground.gameObject.SetActive(show && !_lastInvalid);
		}
	}



	/// <summary>
	/// Redraws every block with its last value so the newly chosen gradient row takes effect; a
	/// hidden map stays hidden and a shown cash label stays shown.
	/// </summary>
	public static void OnColorblindModChanged() {
		Block[] blocks = FindObjectsOfType<Block>();
		foreach (Block block in blocks) {
			bool shown = block._heatMapBackground != null && block._heatMapBackground.gameObject.activeSelf;
			bool cashShown = block._cashGroup != null && block._cashGroup.activeSelf;
			block.DisplayValue01(block._lastValue, block._lastInvalid);
			block.ShowHeatmap(shown);
			if (cashShown) {
				block.DisplayCash();
			}
		}
	}



	/// <summary>
	/// Reuses existing bubble images and clones the first one when more are needed; sprites and
	/// tooltips must be the same length.
	/// </summary>
	public void DisplayBubbles(List<Sprite> sprites, List<string> tooltips) {
		_debugString = "DisplayBubbles: " + sprites.Count + " / ";
		for (int i = 0; i < sprites.Count; i++) {
			if (i >= _bubbles.Count) {
				// Clone the first bubble
				Image otherBubble = Instantiate(_firstBubble);

				// Attach it to the same object as the bubble
				otherBubble.transform.SetParent(_firstBubble.transform.parent);
				otherBubble.transform.localPosition = Vector3.one;
				otherBubble.transform.localRotation = Quaternion.identity;
				otherBubble.transform.localScale = Vector3.one;
				otherBubble.name = "Bubble #" + i;

				_bubbles.Add(otherBubble);
			}

			_debugString += "Displaying " + _bubbles[i].name + " / ";
			_bubbles[i].gameObject.SetActive(true);
			_bubbles[i].sprite = sprites[i];
			_bubbles[i].GetComponent<TooltipObject>()._tooltip = tooltips[i];
		}

		// Bubbles beyond the requested count are hidden, not destroyed, for later reuse.
		for (int i = sprites.Count; i < _bubbles.Count; i++) {
			_debugString += "Hiding " + _bubbles[i].name + " / ";
			_bubbles[i].gameObject.SetActive(false);
		}
	}



	public void HideBubbles() {
		_debugString = "Hiding all bubbles";
		for (int i = 0; i < _bubbles.Count; i++) {
			_bubbles[i].gameObject.SetActive(false);
		}
	}



	public void DisplayBubblesFor(HeatmapType heatMapType) {
		if (Construction != null) {
			Construction.DisplayBubblesFor(heatMapType);
		}
	}



	public void DisplayCash() {
		if (_cashGroup == null) { return; }

		// Zero spending hides the label instead of showing "0".
		if (SpentCash == 0) {
			_cashGroup.SetActive(false);
		} else {
			_cashGroup.SetActive(true);
			_cashAmount.text = "" + SpentCash;
		}
	}



	public void HideCash() {
		if (_cashGroup == null) { return; }

		_cashGroup.SetActive(false);
	}



	public float GetSegmentTravelTime(MotionStyle style) {
		if (Construction != null) {
			return Construction.GetSegmentTravelTime(style);
		}

		// An empty plot is only walkable; other styles get infinite time so paths avoid it.
		switch (style) {
			case MotionStyle.Walking:
				return (2f / Pathfinder.SIDESTRIP_WALK_SPEED); // 2 -> side strip + pedestrian way
			default:
				return float.PositiveInfinity;
		}
	}



	public void PlaceEmptyTerrain() {
		Construction tc =
			Instantiate(Tileshop.Instance._emptyTerrainPrefab);
		tc.Visibility = Visibility.Real;
		tc.Block = this;
		tc.transform.position = transform.position;
	}
}
