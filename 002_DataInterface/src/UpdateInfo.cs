/*
 * Describes one update package from version From to version To, with its download URL, MD5 and
 * size. Comparison uses From alone, so sorting lines packages up by starting version.
 */
using System.Collections.Generic;
using UnityEngine;


public class UpdateInfo : IComparer<UpdateInfo>, System.IComparable<UpdateInfo>
{
    public int From ;
    public int To ;
    public string Url ;
    public string MD5 ;
    public int Size ;

    /// <summary>
    /// Packages with equal From compare as 0, whatever their To.
    /// </summary>
    public int Compare(UpdateInfo leftData, UpdateInfo rightData)
    {
        if (leftData.From < rightData.From)
        {
            return -1;
        }
        else if (leftData.From > rightData.From)
        {
            return 1;
        }
        return 0;
    }

    public int CompareTo(UpdateInfo updateInfo)
    {
        return Compare(this, updateInfo);
    }

}
