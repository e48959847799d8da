using UnityEngine;
using System.Collections.Generic;

namespace M3
{
/// <summary>
/// Used to recycle the text objects that show the amount scored when gems are cleared.
/// </summary>
public class UIGemClearScorePool : MonoBehaviour
{
    // The UIGemClearScore prefab.
    public GameObject gemClearScoreTextPrefab;

    // Has the pool been initialized?
    private bool isInitialized = false;

    // The objects maintained by the pool.
    private List<GameObject> pool = new List<GameObject>();

    // The number of objects instantiated on startup.
    public int preloadCount = 40;

    // Access to the current instance of this class.
    private static UIGemClearScorePool current = null;
    public static UIGemClearScorePool Current
    {
    	// Current is null until some pool's Awake runs, and again after it is destroyed;
    	// UIGemClearScore calls Put through it with no null check.
    	get { return current; }
    }

    /// <summary>
    /// Pre-load the objects in the pool.
    /// </summary>
    public void Initialize()
    {
        // Prevent multiple initializations.
        if (isInitialized)
        {
            return;
        }

        isInitialized = true;
        current = this;

        Transform tr = transform;

        for (int i = 0; i < preloadCount; ++i)
        {
            GameObject scoreObject = Instantiate(gemClearScoreTextPrefab);
            // worldPositionStays is false so the object keeps its prefab layout under the pool.
            scoreObject.transform.SetParent(tr, false);
            scoreObject.SetActive(false);
            pool.Add(scoreObject);
        }
    }

    /// <summary>
    /// Get an object from the pool.
    /// </summary>
    public GameObject Get()
    {
        GameObject scoreObject = null;

        // Get an object from the pool if the pool is not empty.
        if (pool.Count > 0)
        {
            // The pool hands out from the front and Put adds to the back, so the objects are
            // reused in turn.
            scoreObject = pool[0];
            pool.RemoveAt(0);
            scoreObject.SetActive(true);
        }
        // Otherwise, create a new object.
        else
        {
            // An object made when the pool is empty has no parent and is not added to the pool
            // until Put is called on it.
            scoreObject = Instantiate(gemClearScoreTextPrefab);
        }

        return scoreObject;
    }

    /// <summary>
    /// Return an object to the pool.
    /// </summary>
    public void Put(GameObject scoreObject)
    {
        // Put does not check for duplicates, so returning the same object twice puts it in the
        // pool twice.
        pool.Add(scoreObject);
        scoreObject.transform.SetParent(transform);
        scoreObject.SetActive(false);
    }

    void Awake()
    {
        Initialize();
    }

    void OnDestroy()
    {
        current = null;
    }
}
} /* namespace M3 */
