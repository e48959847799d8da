/*
 * Fits a RectTransform over a block of gem grid cells, both in the editor and every frame. It
 * measures one cell in canvas units by moving to cells (0,0) and (1,1) and reading offsetMin at
 * each. It then centres the rect between the first and last cell and sizes it to the cell count.
 */
using UnityEngine;

namespace M3
{
	[ExecuteInEditMode]
	public class GemRectTransform : MonoBehaviour 
	{
		public Canvas		canvas;
		public GemGrid		gemGrid;
		public int			gridX;
		public int			gridY;
		public int			gridWidth;
		public int			gridHeight;

		private RectTransform	rectTransform;

		void		Awake()
		{
			rectTransform = (RectTransform)transform;
			Resize();
		}

		void		Update()
		{
			Resize();
		}

		private void 	Resize()
		{
			if( null == rectTransform || null == gemGrid || null == canvas )
				return;

			Vector2 c0 = gemGrid.GridToWorldPosition(0, 0);
			Vector2 c1 = gemGrid.GridToWorldPosition(1, 1);
			// The transform is only moved here to read offsetMin; its final position is set
			// further down.
			transform.position = c0;
			Vector2 cell0 = rectTransform.offsetMin;
			transform.position = c1;
			Vector2 cell1 = rectTransform.offsetMin;
			Vector2 cellSize = new Vector2( Mathf.Abs(cell1.x - cell0.x), Mathf.Abs(cell1.y-cell0.y) );

			Vector2 v0 = gemGrid.GridToWorldPosition(gridX, gridY);
			Vector2 v1 = gemGrid.GridToWorldPosition(gridX+gridWidth, gridY+gridHeight);
			Vector2 vc = (v1+v0) * 0.5f;

			transform.position = vc;
			// Cells are counted inclusively: a gridWidth of 2 covers three cells, so a cell width
			// of 50 gives 150.
			rectTransform.sizeDelta = new Vector2(cellSize.x*(gridWidth+1), cellSize.y*(gridHeight+1));		
		}
	}
}
