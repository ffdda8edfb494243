// The VIP table the client gets as config_list row 1 (GameData.ServiceData[1]): by VIP level, the VipProperty
// columns the buy and shop screens read (how many exchanges or purchases a day, paid shop refreshes).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static class VipTable
    {
        static readonly VipProperty[] Columns =
        {
            VipProperty.MysticalTokenLimit, VipProperty.SpiritTokenLimit, VipProperty.strengthBuyLimit, VipProperty.energyBuyLimit,
            VipProperty.changeSilverCount, VipProperty.ExploitTokenLimit,
        };
        // One row a VIP level, in the order of Columns.
        static readonly int[][] Rows =
        {
            new[] { 2, 2, 2, 2, 5, 2 },
            new[] { 3, 3, 4, 4, 10, 3 },
            new[] { 4, 4, 6, 6, 20, 4 },
            new[] { 5, 5, 8, 8, 30, 5 },
        };

        public static int Get(Role r, VipProperty column)
        {
            int[] row = Rows[Math.Min((int)r[RolePropertyDef.vipLevel], Rows.Length - 1)];
            return row[Array.IndexOf(Columns, column)];
        }

        // {"<level>": {"<column>": value}} as GameData.GetVipCount reads it.
        public static Dictionary<string, object> Config()
        {
            Dictionary<string, object> table = new Dictionary<string, object>();
            for (int level = 0; level < Rows.Length; level++)
            {
                Dictionary<string, object> row = new Dictionary<string, object>();
                for (int c = 0; c < Columns.Length; c++) row[((int)Columns[c]).ToString()] = Rows[level][c];
                table[level.ToString()] = row;
            }
            return table;
        }
    }
}
