/*
 * Lays out nine RectTransforms as a nine-slice frame around a centre rect, in the editor and every
 * frame. The centre slice's offsets define the middle, and the eight outer slices fill the
 * parent's rect around it. Every slice is anchored to the parent's bottom-left corner, so offsets
 * act as plain coordinates.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SlicedOverlay : MonoBehaviour 
{
	public RectTransform	sliceN;
	public RectTransform	sliceS;
	public RectTransform	sliceE;
	public RectTransform	sliceW;
	public RectTransform	sliceNE;
	public RectTransform	sliceNW;
	public RectTransform	sliceSE;
	public RectTransform	sliceSW;
	public RectTransform	sliceCenter;

	public void Update () 
	{
		RectTransform parent = (RectTransform)transform;
		Rect parentRect = parent.rect;

		// For example, offsetMin (20,10) and offsetMax (80,50) give a centre at x 20, y 10, width
		// 60 and height 40.
		Rect centerSlice = new Rect( sliceCenter.offsetMin.x, 
		                             sliceCenter.offsetMin.y,
		                             sliceCenter.offsetMax.x - sliceCenter.offsetMin.x,
		                             sliceCenter.offsetMax.y - sliceCenter.offsetMin.y );

		// make sure the middle slice is anchored to the bottom left
		// because otherwise the math below won't work
		sliceCenter.anchorMin = Vector2.zero;
		sliceCenter.anchorMax = Vector2.zero;

		// In a 100x60 parent with that centre, the south-west slice is 20x10 at the origin.
		ResizeRectTransform( sliceSW, 
		                     new Rect( 0f, 0f,
		                               centerSlice.xMin, 
		                               centerSlice.yMin ) );

		ResizeRectTransform( sliceS, 
		                     new Rect( centerSlice.xMin, 0f, 
		                               centerSlice.width, 
		                               centerSlice.yMin ) );

		// The east column's width is the parent width minus the centre's xMax, so 100-80 = 20.
		ResizeRectTransform( sliceSE, 
		                     new Rect( centerSlice.xMax, 0f,
		                              parentRect.width - centerSlice.xMax, 
		                              centerSlice.yMin ) );

		ResizeRectTransform( sliceW, 
		                     new Rect( 0f, centerSlice.yMin,
		                              centerSlice.xMin, 
		                              centerSlice.height ) );

		ResizeRectTransform( sliceE, 
		                     new Rect( centerSlice.xMax, centerSlice.yMin,
		                              parentRect.width - centerSlice.xMax, 
		                              centerSlice.height ) );

		// The north row's height is the parent height minus the centre's yMax, so 60-50 = 10.
		ResizeRectTransform( sliceNW, 
		                     new Rect( 0f, centerSlice.yMax,
		                              centerSlice.xMin, 
		                              parentRect.height - centerSlice.yMax ) );

		ResizeRectTransform( sliceN, 
		                     new Rect( centerSlice.xMin, centerSlice.yMax,
		                              centerSlice.width, 
		                              parentRect.height - centerSlice.yMax ) );

		ResizeRectTransform( sliceNE, 
		                     new Rect( centerSlice.xMax, centerSlice.yMax,
		                              parentRect.width - centerSlice.xMax, 
		                              parentRect.height - centerSlice.yMax ) );

	}

	/// <summary>
	/// With both anchors at the bottom-left, offsetMin and offsetMax become the rect's corners
	/// measured from that point.
	/// </summary>
	private void ResizeRectTransform( RectTransform rectTransform, Rect rect )
	{
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.zero;
		rectTransform.offsetMin = new Vector2( rect.xMin, rect.yMin );
		rectTransform.offsetMax = new Vector2( rect.xMax, rect.yMax );
	}
}
