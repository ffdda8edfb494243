/*
 * Static lookup with keys 191 to 203 and 211 to 225 (220 is not a key). Every value is the key
 * minus 120; for example, 195 gives 75. The indexer throws on an absent key.
 */
using System.Collections.Generic;

public class TalismanFinalDeltaProperty
{
    public static Dictionary<int, int> FinalDeltaPropertyDict = new Dictionary<int, int>{
       {191, 71},
       {192, 72},
       {193, 73},
       {194, 74},
       {195, 75},
       {196, 76},
       {197, 77},
       {198, 78},
       {199, 79},
       {200, 80},
       {201, 81},
       {202, 82},
       {203, 83},

       {211, 91},
       {212, 92},
       {213, 93},
       {214, 94},
       {215, 95},
       {216, 96},
       {217, 97},
       {218, 98},
       {219, 99},
       {221, 101},
       {222, 102},
       {223, 103},
       {224, 104},
       {225, 105}
    };
}
