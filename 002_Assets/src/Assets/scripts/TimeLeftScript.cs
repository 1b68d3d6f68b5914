/*
 * Each frame, shows the localized time left until outDate by server UTC time, and deactivates the
 * object once none remains.
 */
using UnityEngine;

public class TimeLeftScript : MonoBehaviour
{
    public TextMesh text;

    public int outDate;

    // Update is called once per frame
    void Update()
    {
        var timespan = outDate - GlobalContext.ServerTime.UtcTimestamp;
        if (timespan > 0)
        {
            text.text = string.Format(DDayLocalization.GetString("Time left:{0}"), Formatter.TimeToString(timespan));

        }
        else
        {
            this.gameObject.SetActive(false);
        }

    }
}
