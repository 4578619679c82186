/*
 * Arranges a UI element's active children as equal square cells spaced evenly on one ring, or with
 * _fillInterior on nested rings that fill a disk. It reports the enclosing diameter as minimum and
 * preferred size on both axes. The horizontal input pass rebuilds the child list and centres that
 * the later set passes read by index, so it must run before them, as Unity's layout order does.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CircleLayoutGroup : LayoutGroup
{
	// Public members------------------------------------------------------------------------------------------------------------------------

	public float _cellSize = 50f;
	/// <summary>
	/// Straight-line gap between neighbouring centres on one ring, not the ring's radius.
	/// </summary>
	public float _centerDistance = 60f;
	public bool _fillInterior = false;


	// Private members-----------------------------------------------------------------------------------------------------------------------

	private float _overallRadius = 0f;
	/// <summary>
	/// Index i of _childCenters is the centre for _activeChildren[i]; both lists are rebuilt
	/// together on each horizontal input pass.
	/// </summary>
	private List<Transform> _activeChildren;
	private List<Vector2> _childCenters;


	protected CircleLayoutGroup()
	{
	}


	// Layout functions----------------------------------------------------------------------------------------------------------------------

	public override void CalculateLayoutInputHorizontal()
	{
		base.CalculateLayoutInputHorizontal();

		PlaceChildren();

		base.SetLayoutInputForAxis (_overallRadius * 2 , _overallRadius * 2, 0, 0);
	}


	public override void SetLayoutHorizontal()
	{
		for (int i=0; i<_activeChildren.Count; ++i)
		{
			RectTransform childrenRect = _activeChildren[i] as RectTransform;
			// Subtracting half a cell turns the child's centre coordinate into the leading edge
			// that SetChildAlongAxis expects.
			SetChildAlongAxis (childrenRect, 0, _childCenters[i].x - _cellSize * 0.5f, _cellSize);
		}
	}


	public override void CalculateLayoutInputVertical()
	{
		base.SetLayoutInputForAxis (_overallRadius * 2 , _overallRadius * 2, 0, 1);
	}


	public override void SetLayoutVertical()
	{
		for (int i=0; i<_activeChildren.Count; ++i)
		{
			RectTransform childrenRect = _activeChildren[i] as RectTransform;
			SetChildAlongAxis (childrenRect, 1, _childCenters[i].y - _cellSize * 0.5f, _cellSize);
			childrenRect.anchorMin = childrenRect.anchorMax = childrenRect.pivot = new Vector2 (0.5f, 0.5f);
		}
	}



	private void PlaceChildren()
	{
		// obtain our list of active children
		_activeChildren = new List<Transform> ();
		for (int i=0; i<transform.childCount; ++i)
		{
			Transform child = transform.GetChild (i);
			// Only children whose own active flag is set get a place, and sibling order decides
			// which centre each gets.
			if (child && child.gameObject.activeSelf)
			{
				_activeChildren.Add (child);
			}
		}

		// determine the center point of each active child
		_childCenters = ComputeCircles ();

		// register the children's rect transforms for driven properties on our rect transform
		m_Tracker.Clear ();
		// The tracker was just cleared, so only the current active children keep driven anchors,
		// position and pivot.
		for (int i = 0; i < _activeChildren.Count; ++i)
		{
			RectTransform rectTransform = _activeChildren [i] as RectTransform;
			if (rectTransform)
			{
				m_Tracker.Add (this, rectTransform, (DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.Pivot));
				rectTransform.anchorMin = rectTransform.anchorMax = rectTransform.pivot = new Vector2 (0.5f, 0.5f);
			}
		}
	}


	private List<Vector2> ComputeCircles()
	{
		List<Vector2> centerPoints = new List<Vector2> ();
		// One ring, or a single centred child, plus half a cell; ComputeDiskFor sets its own.
		_overallRadius = _activeChildren.Count > 0 ? ComputeCircleRadiusFor (_activeChildren.Count) + _cellSize * 0.5f : 0f;
		if (_activeChildren.Count == 0)
		{
			return centerPoints;
		}
		if (_activeChildren.Count == 1)
		{
			centerPoints.Add (Vector2.zero);
			return centerPoints;
		}

		if (_fillInterior)
		{
			ComputeDiskFor (_activeChildren.Count, ref centerPoints);
		}
		else
		{
			ComputeCircleFor (_activeChildren.Count, ref centerPoints);
		}
		return centerPoints;
	}


	private void ComputeDiskFor(int numberOfElements, ref List<Vector2> list)
	{
		if (numberOfElements < 6) // base case
		{
			ComputeCircleFor (numberOfElements, ref list);
			_overallRadius = ComputeCircleRadiusFor (numberOfElements);
			if (numberOfElements > 0)
			{
				// add cell radius
				_overallRadius += _cellSize * 0.5f;
			}
		}
		else
		{
			// find how many elements to place in the central disk
			int N = numberOfElements - 5;
			float R = 0f;
			// N is decremented before use, so the first split gives the outer ring six elements,
			// and N falls until the inner disk plus one centre distance fits inside that ring, or
			// N reaches 0. With _centerDistance 60 and 7 elements, N=1: the ring of 6 has radius
			// 60, the single inner element has radius 0, and 0+60<=60 stops the search.
			while (true)
			{
				--N;
				R = ComputeCircleRadiusFor (numberOfElements - N);
				float r = ComputeDiskRadiusFor (N);
				if (N == 0 || r + _centerDistance <= R) // while we can easily fit N-1 elements, we continue subdiving
				{
					break;
				}
			}
			// Inner centres are added before the ring's, so earlier children end up nearer the
			// middle.
			ComputeDiskFor (N, ref list);
			ComputeCircleFor (numberOfElements - N, ref list);

			// Must follow the recursive call, which overwrites _overallRadius with the inner
			// disk's value.
			_overallRadius = ComputeCircleRadiusFor (numberOfElements - N) + _cellSize * 0.5f;
		}
	}


	private void ComputeCircleFor(int numberOfElements, ref List<Vector2> list)
	{
		float R = ComputeCircleRadiusFor (numberOfElements);
		for (int i = 0; i < numberOfElements; ++i)
		{
			float angle = i * Mathf.PI * 2 / numberOfElements;
			list.Add (R * new Vector2 (Mathf.Cos (angle), Mathf.Sin (angle)));
		}
	}


	private float ComputeCircleRadiusFor(int numberOfElements)
	{
		if (numberOfElements <= 1)
		{
			return 0;
		}
		float alpha = Mathf.PI / numberOfElements;
		// A chord spanning angle 2·alpha on radius R has length 2R·sin(alpha); setting it to
		// _centerDistance gives R. With 6 elements and 60, alpha=π/6 and R=30/0.5=60.
		float R = _centerDistance * 0.5f / Mathf.Sin (alpha);
		return R;
	}


	/// <summary>
	/// Repeats ComputeDiskFor's split search without placing anything and returns the outer ring
	/// radius, without the half cell.
	/// </summary>
	private float ComputeDiskRadiusFor(int numberOfElements)
	{
		if (numberOfElements < 6) // base case
		{
			return ComputeCircleRadiusFor (numberOfElements);
		}
		else
		{
			// find how many elements to place in the central disk
			int N = numberOfElements - 5;
			float R = 0f;
			while (true)
			{
				--N;
				R = ComputeCircleRadiusFor (numberOfElements - N);
				float r = ComputeDiskRadiusFor (N);
				if (N == 0 || r + _centerDistance <= R) // while we can easily fit N-1 elements, we continue subdiving
				{
					break;
				}
			}
			return R;
		}
	}
}
