/*
 * Static lookup from one integer id to another, with keys 191 to 205 and 211 to 225 (220 is not a
 * key). Most values are the key minus 160, but keys 198 to 205 differ. The indexer throws on an
 * absent key.
 */
using System.Collections.Generic;

public class TalismanFinalBaseProperty
{
    public static Dictionary<int, int> FinalBasePropertyDict = new Dictionary<int, int>{
       {191, 31},
       {192, 32},
       {193, 33},
       {194, 34},
       {195, 35},
       {196, 36},
       {197, 37},
       {198, 40},
       {199, 41},
       {200, 42},
       {201, 43},
       {202, 44},
       {203, 45},
       {204, 38},
       {205, 39},

       {211, 51},
       {212, 52},
       {213, 53},
       {214, 54},
       {215, 55},
       {216, 56},
       {217, 57},
       {218, 58},
       {219, 59},
       {221, 61},
       {222, 62},
       {223, 63},
       {224, 64},
       {225, 65}
    };
}
