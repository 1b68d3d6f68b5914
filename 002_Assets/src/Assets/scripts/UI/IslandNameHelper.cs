/*
 * Cuts fixed-width pieces out of island and diamond-point names; diamondzone trims a name with
 * diamondpointinfo and returns the text between its first two underscores.
 */
using UnityEngine;

public class IslandNameHelper : MonoBehaviour {

    public static string nameInfo(string islandname)
    {
        // Takes three characters starting ten from the end.
        return islandname.Substring(islandname.Length-10, 3);
    }
    public static string diamondpointinfo(string dpname)
    {
        // Drops 13 leading and 7 trailing characters; a 25-character name keeps indices 13 to 17.
        return dpname.Substring(13).Substring(0,dpname.Length-20);
    }

    public static string diamondzone(string dpname)
    {
        int[] countarr=new int[2] {0,0};
        int j=0;
        int count = 0;
        string info = diamondpointinfo(dpname);
        Debug.Log(info);
        for (int i=0;i<info.Length;i++)
        {
            if (info[i]=='_')
            {
                countarr[j] = count;
                Debug.Log(j+" "+count);
                j++;
                count++;
            }
            else
            {
                count++;
            }
        }
        // For info "ab_cd_e", the underscores are at 2 and 5, so this returns Substring(3, 2),
        // which is "cd".
        return info.Substring(countarr[0]+1,countarr[1]-countarr[0]-1);
    }
}
