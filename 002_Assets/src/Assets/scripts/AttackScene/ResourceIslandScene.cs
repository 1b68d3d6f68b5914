/*
 * Runs the attack scene for a resource island without adding facilities, army or buttons. It shows
 * each pending building update message on a staggered timer, then uploads the island's building
 * data as JSON.
 */
using System.Collections;
using UnityEngine;

public class ResourceIslandScene : AttackScene
{
    public override void Start()
    {
        base.Start();
        if (UpdateStringList != null && UpdateStringList.Count > 0)
        {
            for (var i = 0; i < UpdateStringList.Count; i++)
            {
                StartCoroutine(ShowUpdateBuildingInfo(i));
            }            
        }
        NetworkDataAcquisition.UploadResourceData(GlobalContext.Current.CurrentSelectedBaseUser.IslandId, JsonHelper.ToString(NetworkDataAcquisition.ShowUserJson.Buildings));
    }
    protected override void AddFacility()
    {
    }

    IEnumerator ShowUpdateBuildingInfo(int i)
    {
        yield return new WaitForSeconds((i+1) * 0.3f);
        GlobalContext.WaringMessager.NewMessage(UpdateStringList[i], false);
        // Delays grow by 0.3 s per index, so the last index fires last; clearing the list there
        // leaves earlier entries readable when their turn comes.
        if (i == UpdateStringList.Count - 1)
        {
            UpdateStringList.Clear();
        }
    }

    protected override void AddArmy()
    {
    }

    protected override void AddButtons()
    {
    }
}
