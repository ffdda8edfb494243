/*
 * Holds a list of integers; the copy and list constructors keep the given list instance rather
 * than copying its contents.
 */
using System.Collections.Generic;

public class ItemCortegesFateList
{
    public List<int> myCortegeList;

    public ItemCortegesFateList()
    {
        myCortegeList = new List<int>();
    }

    public ItemCortegesFateList(ItemCortegesFateList source)
    {
        myCortegeList = source.myCortegeList;
    }

    public ItemCortegesFateList(List<int> list)
    {
        myCortegeList = list;
    }
}
