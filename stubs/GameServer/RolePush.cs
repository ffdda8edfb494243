// Changes to a role that the client is told of as they happen: properties (eMsgPlayerAttributeUpdate), the bag
// (ItemHandlers' Bag: eMsgEventID_ItemList, eMsgEventID_RemoveItem) and heroes (HeroHandlers); prizes by object type;
// the client's own json configs.
using System;
using System.Collections.Generic;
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
            if (r.SpendDirty) s.SendRoleAttributes(r);
        }

        public static void AddProperty(Session s, Role r, RolePropertyDef type, long delta)
        {
            SetProperty(s, r, type, r[type] + delta);
        }

        // Field 22 kept the lineup's sum (Role.TeamFightCapacity), pushed when it changed.
        public static void TeamFightCapacity(Session s, Role r)
        {
            if (r.TeamFightCapacity() != r[RolePropertyDef.teamFightCapacity])
                SetProperty(s, r, RolePropertyDef.teamFightCapacity, r.TeamFightCapacity());
        }

        public static void AddItem(Session s, Players players, Role r, int typeId, int count)
        {
            int before = r.Bag.Count;
            BagItem item = ItemHandlers.Give(players, r, typeId, count);
            s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(r.Bag.Count > before ? r.Bag.GetRange(before, r.Bag.Count - before) : new List<BagItem> { item }));
        }

        // Takes count off the type's stacks (a stack taken to 0 goes); the caller has checked there are enough.
        public static void TakeItem(Session s, Role r, int typeId, int count)
        {
            foreach (BagItem i in r.Bag.ToArray())
            {
                if (count == 0 || i.TypeId != typeId) continue;
                long n = Math.Min(count, i[ItemPropertyDef.count]);
                i[ItemPropertyDef.count] -= n;
                count -= (int)n;
                if (i[ItemPropertyDef.count] > 0)
                {
                    s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(new[] { i }));
                    continue;
                }
                r.Bag.Remove(i);
                s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", i.Id }, { "type_id", typeId } });
            }
        }

        public static void AddCortege(Session s, Players players, Role r, int typeId)
        {
            HeroHandlers.PushCorteges(s, HeroHandlers.NewCortege(players, r, typeId));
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
                // Treasure shards: the snatch screen asks for the role's list when it opens.
                case ObjectType.itemDebris:
                    int held;
                    r.ItemDebris.TryGetValue(attachType, out held);
                    r.ItemDebris[attachType] = held + count;
                    break;
                default:
                    throw new ArgumentException("no grant for object type " + objectType);
            }
        }

        // Resources/Config/json_config/<name>.json.
        public static JsonElement ConfigJson(string name)
        {
            return Config.Json(name);
        }
    }
}
