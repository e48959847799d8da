using UnityEngine;
using UnityEngine.Events;

namespace M3
{
/// <summary>
/// Counts the round's time down while enabled and not paused.
/// </summary>
public class TimeTracker : MonoBehaviour
{
    /// <summary>
    /// Wraps the serialized event, as ControlledProjectile does, so inspector-wired listeners such
    /// as TimeAlerter.OnTimeChanged and code listeners share one list.
    /// </summary>
    public event UnityAction<float> OnTimeChanged
    {
        add { onTimeChanged.AddListener(value); }
        remove { onTimeChanged.RemoveListener(value); }
    }

    public event UnityAction OnTimeIsUp
    {
        add { onTimeIsUp.AddListener(value); }
        remove { onTimeIsUp.RemoveListener(value); }
    }

    // In seconds.
    public float startingTime = 60f;

    [SerializeField]
    private FloatUnityEvent onTimeChanged = new FloatUnityEvent();
    [SerializeField]
    private UnityEvent onTimeIsUp = new UnityEvent();

    private float remainingTime;
    private bool isTimeUp;

    void Awake()
    {
        // The ExtraTime boost lengthens the whole round, so the time bar still starts full.
        BoostsSelected boosts = BoostsSelected.GetCurrent();
        if (boosts != null && boosts.IsBoostActive(BoostType.ExtraTime))
        {
            startingTime += BoostConfig.GetExtraTime();
        }
        remainingTime = startingTime;
    }

    void Start()
    {
        onTimeChanged.Invoke(remainingTime);
    }

    void Update()
    {
        if (isTimeUp || PauseTracker.GetIsPaused())
        {
            return;
        }

        SetRemainingTime(remainingTime - Time.deltaTime);
    }

    public float GetStartingTime()
    {
        return startingTime;
    }

    public float GetRemainingTime()
    {
        return remainingTime;
    }

    public bool GetIsTimeUp()
    {
        return isTimeUp;
    }

    /// <summary>
    /// Adds seconds to a running clock, e.g. for the extend-time powerup.
    /// </summary>
    public void AddTime(float seconds)
    {
        if (!isTimeUp)
        {
            SetRemainingTime(remainingTime + seconds);
        }
    }

    /// <summary>
    /// Ends the time at once, enabled or not.
    /// </summary>
    public void ForceEnd()
    {
        if (!isTimeUp)
        {
            SetRemainingTime(0f);
        }
    }

    private void SetRemainingTime(float value)
    {
        remainingTime = Mathf.Max(0f, value);
        onTimeChanged.Invoke(remainingTime);

        if (remainingTime <= 0f)
        {
            isTimeUp = true;
            onTimeIsUp.Invoke();
        }
    }
}
} /* namespace M3 */
