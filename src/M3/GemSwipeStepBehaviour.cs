/*
 * Guides one swipe. On entry it enables the gem picker and locks it to cell (swipableX,
 * swipableY). It also makes a pointer image bounce from that cell toward its neighbour in
 * swipeDirection. It listens for gem swaps on the grid and advances once a swap involves that
 * cell. OnExit unsubscribes, unlocks the picker and restores the enabled state the picker had
 * before entry.
 */
using UnityEngine;

namespace M3
{
	public class GemSwipeStepBehaviour : BaseStepBehaviour 
	{
		public enum Direction { Up, Down, Left, Right }

		public int swipableX;
		public int swipableY;
		public Direction swipeDirection;

		[TutorialSceneObject] public string pointerImagePath;

		GemGrid gemGrid;
		GemPicker gemPicker;

		/// <summary>
		/// The picker's enabled state before this step, put back in OnExit.
		/// </summary>
		bool wasGemPickerEnabled;

		public override void OnEnter()
		{
			base.OnEnter();

			gemGrid = GameObject.FindObjectOfType<GemGrid>();
			if(gemGrid != null)
			{
				gemGrid.OnGemSwapped += OnGemSwapped;
			}

			gemPicker = GameObject.FindObjectOfType<GemPicker>();
			if(gemPicker != null)
			{
				wasGemPickerEnabled = gemPicker.enabled;
				gemPicker.enabled = true;
				gemPicker.Lock(swipableX, swipableY);
			}

			GameObject pointerImageGO = FindSceneObject(pointerImagePath);
			if(pointerImageGO != null && gemGrid != null)
			{
				Vector3 from = gemGrid.GridToWorldPosition(swipableX, swipableY);
				pointerImageGO.transform.position = from;

				// Grid y grows downward here: Down targets y+1, and Up, the final fallback,
				// targets y-1. For example, cell (2,3) with Right bounces toward (3,3), and with
				// Up toward (2,2).
				Vector3 to = swipeDirection == Direction.Down ? gemGrid.GridToWorldPosition(swipableX, swipableY+1) :
					swipeDirection == Direction.Left ? gemGrid.GridToWorldPosition(swipableX-1, swipableY) :
					swipeDirection == Direction.Right ? gemGrid.GridToWorldPosition(swipableX+1, swipableY) :
					gemGrid.GridToWorldPosition(swipableX, swipableY-1);

				// A Bounce is added only when the image has none, so later steps on the same image
				// reuse one component and just get new endpoints.
				Bounce bounce = pointerImageGO.GetComponent<Bounce>();
				if(null == bounce)
				{
					bounce = pointerImageGO.AddComponent<Bounce>();
				}
				bounce.positionA = from;
				bounce.positionB = to;
			}
		}

		public override void OnExit()
		{
			if(gemGrid != null)
			{
				gemGrid.OnGemSwapped -= OnGemSwapped;
			}

			if(gemPicker != null)
			{
				gemPicker.enabled = wasGemPickerEnabled;
				gemPicker.Unlock();
			}

			base.OnExit();
		}

		void OnGemSwapped(Gem gemA, Gem gemB)
		{
			// Either side of the swap counts, so the check passes whether the gem at the cell
			// arrives as gemA or as gemB.
			if(gemA.IsAt(swipableX, swipableY) || gemB.IsAt(swipableX, swipableY))
			{
				Game.GetTutorialMgr().NextStep();
			}
		}
	}
}
