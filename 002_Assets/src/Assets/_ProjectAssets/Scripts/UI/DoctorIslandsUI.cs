/*
 * Adds a countdown to the island label: each frame it shows the time left until outDate on server
 * UTC time, and hides the label and its target island once that time has passed.
 */
using UnityEngine;

public class DoctorIslandsUI : IslandsUI {

    public int outDate = 0;

    void Update()
    {
        int time = outDate - GlobalContext.ServerTime.UtcTimestamp; //this is Expiration time- now time
        if (time > 0)
        {
            nameLabel.text = InvadeName + "\n" + string.Format(DDayLocalization.GetString("Time left:{0}"), Formatter.TimeToString(time));
        }
        else
        {
            targetTransform.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
