// Changes to a role that the client is told of as they happen: properties (eMsgPlayerAttributeUpdate), items
// (eMsgEventID_ItemList, eMsgEventID_RemoveItem) and heroes (eMsgEventID_CortegeList); prizes by object type;
// the client's own config files, read from its Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public static class RolePush
    {
        public static void SetProperty(Session s, Role r, RolePropertyDef type, long value)
        {
            r[type] = value;
            Dictionary<string, object> attr = new Dictionary<string, object> { { "1", new Dictionary<string, object> { { "type", (int)type }, { "value", value } } } };
            s.Send(eMsgEventID.eMsgPlayerAttributeUpdate, new Dictionary<string, object> { { "id", r.Id }, { "unit_type", (int)ObjectType.role }, { "attr_list", attr } });
        }

        public static void AddProperty(Session s, Role r, RolePropertyDef type, long delta)
        {
            SetProperty(s, r, type, r[type] + delta);
        }

        // Stackable: one entry whose count grows.
        public static void AddItem(Session s, Players players, Role r, int typeId, int count)
        {
            Item item = r.Items.Find(i => i[ItemPropertyDef.typeId] == typeId);
            if (item == null)
            {
                item = new Item { Id = players.NextObjectId++ };
                item[ItemPropertyDef.typeId] = typeId;
                r.Items.Add(item);
            }
            item[ItemPropertyDef.count] += count;
            s.Send(eMsgEventID.eMsgEventID_ItemList, ItemList(new[] { item }));
        }

        // The caller has checked there are enough.
        public static void TakeItem(Session s, Role r, int typeId, int count)
        {
            Item item = r.Items.Find(i => i[ItemPropertyDef.typeId] == typeId);
            item[ItemPropertyDef.count] -= count;
            if (item[ItemPropertyDef.count] > 0)
            {
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemList(new[] { item }));
                return;
            }
            r.Items.Remove(item);
            s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", item.Id }, { "type_id", typeId } });
        }

        public static Cortege AddCortege(Session s, Players players, Role r, int typeId)
        {
            Cortege c = players.NewCortege(typeId);
            r.Corteges.Add(c);
            s.Send(eMsgEventID.eMsgEventID_CortegeList, LoginHandlers.CortegeList(new[] { c }));
            return c;
        }

        // A prize or purchase: object_type, attach_type, attach_count as the screens send and show them.
        public static void Grant(Session s, Players players, Role r, int objectType, int attachType, int count)
        {
            switch ((ObjectType)objectType)
            {
                case ObjectType.item:
                    AddItem(s, players, r, attachType, count);
                    break;
                case ObjectType.cortege:
                    for (int i = 0; i < count; i++) AddCortege(s, players, r, attachType);
                    break;
                case ObjectType.goldCoin:
                    AddProperty(s, r, RolePropertyDef.goldCoin, count);
                    break;
                case ObjectType.silverCoin:
                    AddProperty(s, r, RolePropertyDef.silverCoin, count);
                    break;
                case ObjectType.spiritCoin:
                    AddProperty(s, r, RolePropertyDef.spiritCoin, count);
                    break;
                default:
                    throw new ArgumentException("no grant for object type " + objectType);
            }
        }

        // eMsgEventID_ItemList as GameData.RecvItemList reads it: item_list{n:{id, type_item_data{n:{type,value}}}}.
        public static Dictionary<string, object> ItemList(IEnumerable<Item> list)
        {
            Dictionary<string, object> items = new Dictionary<string, object>();
            foreach (Item i in list)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                foreach (KeyValuePair<ItemPropertyDef, long> p in i.Properties)
                    data[(data.Count + 1).ToString()] = new Dictionary<string, object> { { "type", (int)p.Key }, { "value", p.Value } };
                items[(items.Count + 1).ToString()] = new Dictionary<string, object> { { "id", i.Id }, { "type_item_data", data } };
            }
            return new Dictionary<string, object> { { "item_list", items } };
        }

        // Resources/Config/json_config/<name>.json, found as msg_format is (Wire.LoadMsgFormat).
        public static JsonElement ConfigJson(string name)
        {
            return JsonDocument.Parse(File.ReadAllText(ConfigFile(Path.Combine("json_config", name + ".json")))).RootElement;
        }

        public static string ConfigFile(string rel)
        {
            rel = Path.Combine("Config", rel);
            string dir = Environment.GetEnvironmentVariable("GAMESERVER_RESOURCES");
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); dir == null && d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Resources", rel)))
                    dir = Path.Combine(d.FullName, "Resources");
            }
            return Path.Combine(dir ?? "Resources", rel);
        }

        // cortege_base.csv: a header of cortegePropertyDef numbers, one hero a row.
        public static Dictionary<int, Dictionary<cortegePropertyDef, int>> CortegeTable()
        {
            Dictionary<int, Dictionary<cortegePropertyDef, int>> table = new Dictionary<int, Dictionary<cortegePropertyDef, int>>();
            string[] lines = File.ReadAllLines(ConfigFile(Path.Combine("csv_config", "cortege_base.csv")));
            if (lines.Length == 0) return table;
            string[] head = lines[0].Split(',');
            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Trim().Length == 0) continue;
                string[] cells = lines[l].Split(',');
                Dictionary<cortegePropertyDef, int> row = new Dictionary<cortegePropertyDef, int>();
                for (int i = 0; i < head.Length && i < cells.Length; i++)
                {
                    int v;
                    if (int.TryParse(cells[i], out v)) row[(cortegePropertyDef)int.Parse(head[i])] = v;
                }
                table[row[cortegePropertyDef.typeId]] = row;
            }
            return table;
        }
    }
}
