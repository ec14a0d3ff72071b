/*
 * Slides the notification in from x 250 with a one-second bounce, starts the slide back out four
 * seconds after Start, and destroys the object once that exit tween ends. SetAchievement hands the
 * display work to the AchievementDetails component on the same object.
 */
using UnityEngine;

/// <summary>
/// An item that slides onto the screen to notify achievement progress
/// </summary>
public class AchievementItem : MonoBehaviour
{
    private float m_fCloseTime;     // time at which we close this object

    private void Start()
    {
        transform.localPosition = new Vector3(250f, 0f, 0f);
        TweenPosition tween = TweenPosition.Begin(gameObject, 1f, Vector3.zero);
        tween.method = UITweener.Method.BounceIn;

        m_fCloseTime = Time.time + 4f;
    }

    private void Update()
    {
        if( m_fCloseTime > 0f && m_fCloseTime <= Time.time )
        {
            // Zeroing the close time makes the check above fail from now on, so the exit tween is
            // started only once.
            m_fCloseTime = 0f;

            TweenPosition tween = TweenPosition.Begin(gameObject, 1f, new Vector3(250f, 0f, 0f));
            tween.method = UITweener.Method.Linear;
            tween.eventReceiver = gameObject;
            // The tween calls Close by name on this object when it ends.
            tween.callWhenFinished = "Close";
        }
    }

    public void SetAchievement( AchievementBase ach, bool bFlash = false )
    {
        GetComponent<AchievementDetails>().SetAchievement(ach, bFlash);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
