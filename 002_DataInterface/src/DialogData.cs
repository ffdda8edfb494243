/*
 * Holds one scripted dialogue line: its page, the page that follows it, font size, colour and
 * text. Lines are ordered by DialogIndex only, so sorting a list of them puts the lines in
 * speaking order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogData : IComparer<DialogData>, IComparable<DialogData>
{
    public int DialogIndex;         //对白ID
    public int PageIndex;           //页数
    public int NextPage;            //指向下一条对白所在页数
    public int FontSize;            //字体大小
    public Color32 FontColor;       //字体颜色
    public string DialogText;       //对白内容

    public DialogData(int dialogIndex,int pageIndex,int nextPage,int fontSize,Color32 fontColor,string dialogText)
    {
        this.DialogIndex = dialogIndex;
        this.PageIndex = pageIndex;
        this.NextPage = nextPage;
        this.FontSize = fontSize;
        this.FontColor = fontColor;
        this.DialogText = dialogText;
    }

    /// <summary>
    /// Returns 1, -1 or 0 by comparing DialogIndex alone. Two lines with the same index compare as
    /// equal even if their page or text differ. CompareTo calls this with itself as the left side.
    /// </summary>
    public int Compare(DialogData leftData,DialogData rightData)
    {
        if (leftData.DialogIndex > rightData.DialogIndex)
        {
            return 1;
        }
        else if (leftData.DialogIndex < rightData.DialogIndex)
        {
            return -1;
        }
        return 0;
    }
    public int CompareTo(DialogData dialogInfo)
    {
        return Compare(this, dialogInfo);
    }
}
