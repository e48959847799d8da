/*
 * A single gem on the match-three board. It holds its grid cell and type, and animates two kinds
 * of movement toward that cell. A drop stores the new cell at once and falls each frame under
 * gravity until it snaps into place. A switch glides between two cells over a set duration, and it
 * glides back if willSwitchBack is set before the first glide ends. Flags decide whether the gem
 * may be switched. Clearing plays a burst animation and then returns the gem to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace PRITANEX
{
    public class Gem : MonoBehaviour
    {
        public Animator animator;
        public SpriteRenderer spriteRenderer;

        GemType type;

        [HideInInspector]
        public float xSpacing;
        [HideInInspector]
        public float ySpacing;

        [HideInInspector]
        public int tickSpawned;

        /// <summary>
        /// The logical cell. The screen position is (gridX * xSpacing, -gridY * ySpacing), so
        /// higher rows sit lower on screen.
        /// </summary>
        int gridX;
        int gridY;

        bool isSwitching = false;
        bool isCleared = false;
        bool isCheckedForMatch = false;
        bool hasSpawnedPowerup = false;

        /// <summary>
        /// Negative means downward. A drop starts it at minus the starting speed, and gravity makes
        /// it more negative each frame.
        /// </summary>
        float dropSpeed;
        bool isDropping = false;
        bool willSwitchBack = false;

        public GemType GetGemType()
        {
            return type;
        }

        /// <summary>
        /// A gem that is mid-switch, cleared or still falling cannot start a new switch.
        /// </summary>
        public bool CanBeSwitched
        {
            get
            {
                return !isSwitching && !isCleared && !isDropping;
            }
        }

        public bool GetIsSwitching()
        {
            return isSwitching;
        }

        public bool GetIsCheckedForMatch()
        {
            return isCheckedForMatch;
        }

        public void SetIsCheckedForMatch(bool value)
        {
            isCheckedForMatch = value;
        }

        public bool GetHasSpawnedPowerup()
        {
            return hasSpawnedPowerup;
        }

        public void SetHasSpawnedPowerup(bool value)
        {
            hasSpawnedPowerup = value;
        }

        public bool GetIsCleared()
        {
            return isCleared;
        }

        public bool GetIsDropping()
        {
            return isDropping;
        }

        public bool GetWillSwitchBack()
        {
            return willSwitchBack;
        }

        public void SetWillSwitchBack(bool value)
        {
            willSwitchBack = value;
        }

        public void SetType(GemType type, PowerupRequirement powerupRequirement = PowerupRequirement.None)
        {
            this.type = type;
        }

        public bool IsAt(int x, int y)
        {
            return (gridX == x && gridY == y);
        }

        void Update()
        {
            if(isDropping)
            {
                UpdateDrop();
            }
        }

        /// <summary>
        /// Example with starting speed 10 and gravity 50: after a 0.1 s frame, dropSpeed goes from
        /// -10 to -15 and the gem moves -1.5 units that frame.
        /// </summary>
        void UpdateDrop()
        {
            dropSpeed -= GemConfig.GetDropGravity() * Time.deltaTime;

            float toY = -gridY * ySpacing;
            float moveY = dropSpeed * Time.deltaTime;
            float remainDiff = transform.localPosition.y - toY;

            // Once the distance left to the target row is no more than this frame's step, the gem
            // snaps instead of moving, so it never passes the row. The snap also sets x from
            // gridX.
            if (Mathf.Abs(remainDiff) > Mathf.Abs(moveY))
            {
                transform.Translate(0, moveY, 0);
            }
            else
            {
                // just assign the position so it's snapped at the end 
                transform.localPosition = new Vector3(gridX * xSpacing, -gridY * ySpacing);
                isDropping = false;

                Game.GetAudioMgr().PlaySFX(GemConfig.GetFallSFX(), 1f);

                if (animator != null)
                {
                    animator.Play(GemConfig.GetStateNameBounce());
                }
            }
        }

        /// <summary>
        /// Resets the per-use flags and the idle animation each time the object is enabled, such as
        /// when it is taken out of the pool again after Burst.
        /// </summary>
        void OnEnable()
        {
            isCleared = false;
            isCheckedForMatch = false;
            hasSpawnedPowerup = false;
            if (animator != null)
            {
                animator.Play(GemConfig.GetStateNameIdle());
            }
        }

        public void ShowHint()
        {
            if (animator != null)
            {
                animator.SetBool(GemConfig.GetStateParameterShowHint(), true);
            }
        }

        public void HideHint()
        {
            if (animator != null)
            {
                animator.SetBool(GemConfig.GetStateParameterShowHint(), false);
            }
        }

        /// <summary>
        /// A second call does nothing. With an animator, the gem plays its burst and goes back to
        /// the pool after the burst duration. Without one, the object is destroyed outright.
        /// </summary>
        public void Clear()
        {
            if (isCleared)
            {
                return;
            }

            isCleared = true;

            if (animator != null)
            {
                animator.Play(GemConfig.GetStateNameBurst());
                StartCoroutine(Burst());
            }
            else
            {
                DestroyObject(gameObject);
            }
        }

        IEnumerator Burst()
        {
            yield return new WaitForSeconds(GemConfig.GetBurstDuration());
            GemPool.GetCurrent().Put(gameObject);
        }

        /// <summary>
        /// Unless forced, a drop to the current cell is ignored. Otherwise the cell changes
        /// immediately, and Update moves the transform until it arrives.
        /// </summary>
        public void DropTo(int gridX, int gridY, bool force = false)
        {
            if (!force && this.gridX == gridX && this.gridY == gridY)
            {
                return;
            }
            this.gridX = gridX;
            this.gridY = gridY;

            isDropping = true;
            dropSpeed = -GemConfig.GetStartingDropSpeed();

            if (animator != null)
            {
                animator.Play(GemConfig.GetStateNameDrop());
            }
        }

        /// <summary>
        /// The glide starts from the old cell, but the new cell is stored at once, so code that
        /// reads the grid position sees the target while the animation runs. A call made during a
        /// switch is ignored.
        /// </summary>
        public void SwitchTo(int nextX, int nextY)
        {
            if (isSwitching)
            {
                return;
            }

            isSwitching = true;
            StartCoroutine(Switch(gridX, gridY, nextX, nextY, OnSwitchToComplete));
            gridX = nextX;
            gridY = nextY;
        }

        /// <summary>
        /// Moves linearly over switchDuration. Alpha is clamped to 1 so the last frame lands
        /// exactly on the target; for example, a duration of 0.2 and an elapsed time of 0.25 give
        /// alpha 1.
        /// </summary>
        IEnumerator Switch(int fromX, int fromY, int toX, int toY, System.Action<int, int, int, int> callback)
        {
            Vector3 from = new Vector3(fromX * xSpacing, -fromY * ySpacing);
            Vector3 to = new Vector3(toX * xSpacing, -toY * ySpacing);

            float switchDuration = GemConfig.GetSwitchDuration();
            float switchTime = 0;

            while (switchTime < switchDuration)
            {
                switchTime += Time.deltaTime;

                float alpha = Mathf.Min(switchDuration, switchTime) / switchDuration;
                transform.localPosition = Vector3.Lerp(from, to, alpha);

                yield return null;
            }

            if (callback != null)
            {
                callback(fromX, fromY, toX, toY);
            }
        }

        void OnSwitchToComplete(int fromX, int fromY, int toX, int toY)
        {
            // On a switch-back, the cell reverts to the origin and a second glide runs back.
            // isSwitching stays true until OnSwitchBackComplete.
            if (willSwitchBack)
            {
                gridX = fromX;
                gridY = fromY;

                willSwitchBack = false;
                StartCoroutine(Switch(toX, toY, fromX, fromY, OnSwitchBackComplete));
            }
            else
            {
                gridX = toX;
                gridY = toY;

                isSwitching = false;
            }
        }

        void OnSwitchBackComplete(int fromX, int fromY, int toX, int toY)
        {
            isSwitching = false;
        }

        public bool IsAdjacentTo(Gem gem)
        {
            return IsAdjacentTo(gem.gridX, gem.gridY);
        }

        /// <summary>
        /// True only for the four orthogonal neighbours. The gem's own cell and diagonal cells give
        /// false.
        /// </summary>
        public bool IsAdjacentTo(int x, int y)
        {
            if (x == gridX)
            {
                return (y == gridY + 1 || y == gridY - 1);
            }
            else if (y == gridY)
            {
                return (x == gridX + 1 || x == gridX - 1);
            }
            return false;
        }

        public int GetGridX()
        {
            return gridX;
        }

        public int GetGridY()
        {
            return gridY;
        }
    }
}
