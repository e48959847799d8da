using UnityEngine;

namespace M3
{
/// <summary>
/// Used to show the score that appears when groups of gems are cleared.
/// </summary>
public class UIGemClearScore : MonoBehaviour
{
    /// <summary>
    /// This method is called from the Animator component on the UIGemClearScore prefab.
    /// </summary>
    void OnAnimationComplete()
    {
        // Return the object to the pool so it can be reused.
        UIGemClearScorePool.Current.Put(gameObject);
    }
}
} /* namespace M3 */
