// The bag, equipment, talismans and jewellery, as the item screens read them (GameData.RecvItemList, RecvRemoveItem,
// RecvModifyAttribute): upgrade, refine, swap, compose, talisman feed and refine, jewellery upgrade, use and buy items.
// Costs and stats come from the client's own config files (Resources/Config), so both sides agree.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    // One item the role owns; Data holds its type_item_data (ItemPropertyDef -> value).
    public class BagItem
    {
        public long Id;
        public Dictionary<int, long> Data = new Dictionary<int, long>();

        public long this[ItemPropertyDef p]
        {
            get { long v; Data.TryGetValue((int)p, out v); return v; }
            set { Data[(int)p] = value; }
        }

        public int TypeId { get { return (int)this[ItemPropertyDef.typeId]; } }
    }

    public partial class Role
    {
        public List<BagItem> Bag = new List<BagItem>();
        // The last equipment refine roll per item (refine property -> change), kept until it is saved.
        public Dictionary<long, Dictionary<int, long>> RefineRolls = new Dictionary<long, Dictionary<int, long>>();

        public BagItem FindItem(long id)
        {
            return Bag.Find(i => i.Id == id);
        }

        public long CountOf(int typeId)
        {
            long n = 0;
            foreach (BagItem i in Bag)
                if (i.TypeId == typeId) n += i[ItemPropertyDef.count];
            return n;
        }
    }

    public static class ItemHandlers
    {
        const int UpgradeItem = 1090001, RefineStone = 1090002, Hammer = 1090016, HorseRefineItem = 1090020, BookRefineItem = 1090021;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.SEND_EQUIP_UPGRADE] = (s, m) => Run(s, m, eMsgRequestType.upgradeEquip, UpgradeEquip);
            server.Events[eMsgEventID.MsgAutoUpgradeEquipReq] = (s, m) => Run(s, m, eMsgRequestType.MsgAutoUpgradeEquipReq, AutoUpgradeEquip);
            server.Events[eMsgEventID.eMsgEventID_ItemRefine] = (s, m) => Run(s, m, eMsgRequestType.intensifyEquip, RefineEquip);
            server.Events[eMsgEventID.eMsgEventID_ItemRefineSave] = (s, m) => Run(s, m, eMsgRequestType.saveIntensifyEquip, SaveRefine);
            server.Events[eMsgEventID.gsChangeItemOrder] = (s, m) => Run(s, m, eMsgRequestType.changeItemOrder, ChangeOrder);
            server.Events[eMsgEventID.SEND_EQUIP_COMPOSE] = (s, m) => Run(s, m, eMsgRequestType.equipCompose, Compose);
            server.Events[eMsgEventID.eMEIUpgradeTalisman] = (s, m) => Run(s, m, eMsgRequestType.upgradeTalisman, FeedTalisman);
            server.Events[eMsgEventID.TALISMAN_INTENSIFY] = (s, m) => Run(s, m, eMsgRequestType.intensifyTalisman, RefineTalisman);
            server.Events[eMsgEventID.USE_ITEM_LEVELUP] = (s, m) => Run(s, m, eMsgRequestType.upgradeJewellery, UpgradeJewellery);
            server.Events[eMsgEventID.EREQUEST_USE_ITEM] = (s, m) => Run(s, m, eMsgRequestType.useItemResult, UseItem);
            server.Events[eMsgEventID.reqRoleBuyGoldCoin] = (s, m) => Run(s, m, eMsgRequestType.buyStrengthOrEnergy, BuyFood);
        }

        // What one request changed, sent before its reply: items added or changed, items removed, role properties.
        class Change
        {
            public Session S;
            public Role R;
            public Dictionary<string, object> Msg;
            public Dictionary<string, object> Reply = new Dictionary<string, object>();
            public List<BagItem> Added = new List<BagItem>();
            public Dictionary<long, BagItem> Changed = new Dictionary<long, BagItem>();
            public List<BagItem> Removed = new List<BagItem>();
            public HashSet<RolePropertyDef> RoleChanged = new HashSet<RolePropertyDef>();
            // The bag list a refused request would have overfilled (2 props, 3 equipment), 0 for none.
            public int Full;

            public long Long(string key) { return long.Parse((string)Msg[key], CultureInfo.InvariantCulture); }
        }

        delegate eMsgResponseType Handler(Change c);

        static void Run(Session s, Dictionary<string, object> msg, eMsgRequestType request, Handler handler)
        {
            Change c = new Change { S = s, Msg = msg };
            eMsgResponseType result;
            lock (s.Server.Players.Lock)
            {
                c.R = s.Account.Role;
                result = handler(c);
            }
            Console.WriteLine("game server: request " + (int)request + " -> " + (int)result);
            if (c.Added.Count > 0)
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemList(c.Added));
            foreach (BagItem i in c.Changed.Values)
                if (!c.Added.Contains(i) && !c.Removed.Contains(i))
                    s.Send(eMsgEventID.eMsgEventID_UpdateUnitAttribute, Attributes(i.Id, ObjectType.item, i.Data));
            foreach (BagItem i in c.Removed)
                s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", i.Id }, { "type_id", i.TypeId } });
            if (c.RoleChanged.Count > 0)
            {
                Dictionary<int, long> props = new Dictionary<int, long>();
                foreach (RolePropertyDef p in c.RoleChanged)
                    props[(int)p] = c.R[p];
                s.Send(eMsgEventID.eMsgPlayerAttributeUpdate, Attributes(c.R.Id, ObjectType.role, props));
            }
            if (c.Full != 0)
                s.SendCommon(eMsgRequestType.eMsgRequestType_ClientMaxLimited, eMsgResponseType.success,
                    new Dictionary<string, object> { { "max_client_type", c.Full } });
            s.SendCommon(request, result, c.Reply);
        }

        // eMsgEventID_ItemList: item_list{n:{id, type_item_data{n:{type,value}}}}.
        public static Dictionary<string, object> ItemList(IEnumerable<BagItem> items)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (BagItem i in items)
                list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "id", i.Id }, { "type_item_data", Pairs(i.Data) } };
            return new Dictionary<string, object> { { "item_list", list } };
        }

        // The whole bag, as the game server pushes it before gsInsideGame.
        public static void SendBag(Session s)
        {
            Dictionary<string, object> bag;
            lock (s.Server.Players.Lock)
                bag = ItemList(s.Account.Role.Bag);
            s.Send(eMsgEventID.eMsgEventID_ItemList, bag);
        }

        static Dictionary<string, object> Attributes(long id, ObjectType unit, Dictionary<int, long> values)
        {
            return new Dictionary<string, object> { { "id", id }, { "unit_type", (int)unit }, { "attr_list", Pairs(values) } };
        }

        static Dictionary<string, object> Pairs(Dictionary<int, long> values)
        {
            Dictionary<string, object> pairs = new Dictionary<string, object>();
            foreach (KeyValuePair<int, long> p in values)
                pairs[(pairs.Count + 1).ToString()] = new Dictionary<string, object> { { "type", p.Key }, { "value", p.Value } };
            return pairs;
        }

        // ---- the bag ----

        // Adds count of an item type: onto its stack when it stacks, else as new items. Returns the last item touched.
        public static BagItem Give(Players players, Role r, int typeId, long count)
        {
            Dictionary<string, string> cfg = Config.Item(typeId);
            BagItem stack = Config.Int(cfg, "canStack") == 1 ? r.Bag.Find(i => i.TypeId == typeId) : null;
            if (stack != null)
            {
                stack[ItemPropertyDef.count] += count;
                return stack;
            }
            for (long n = 0; n < (Config.Int(cfg, "canStack") == 1 ? 1 : count); n++)
            {
                stack = new BagItem { Id = players.NextObjectId++ };
                stack[ItemPropertyDef.typeId] = typeId;
                stack[ItemPropertyDef.count] = Config.Int(cfg, "canStack") == 1 ? count : 1;
                stack[ItemPropertyDef.level] = 1;
                stack[ItemPropertyDef.equipOrder] = 0;
                stack[ItemPropertyDef.curExp] = 0;
                stack[ItemPropertyDef.isInitState] = 1;
                stack[ItemPropertyDef.intensifyLevel] = 0;
                Restat(stack);
                r.Bag.Add(stack);
            }
            return stack;
        }

        // The bag's caps, as the lists count them (ItemListUIHandleBase): 150 equipment and talismans not worn (sub types
        // 1-8), 100 other items. False, and the full list noted, when count more of the type would go past its cap; the
        // request is then refused (noPrecondition) and the client shows its bag-full hint.
        static bool Fits(Change c, int typeId, long count)
        {
            Dictionary<string, string> cfg = Config.Item(typeId);
            if (Config.Int(cfg, "canStack") == 1 && c.R.Bag.Exists(i => i.TypeId == typeId)) return true;
            bool equip = Config.Int(cfg, "subType") >= 1 && Config.Int(cfg, "subType") <= 8;
            int held = c.R.Bag.FindAll(i =>
            {
                int sub = Config.Int(Config.Item(i.TypeId), "subType");
                return i[ItemPropertyDef.equipOrder] == 0 && (sub >= 1 && sub <= 8) == equip;
            }).Count;
            if (held + (Config.Int(cfg, "canStack") == 1 ? 1 : count) <= (equip ? 150 : 100)) return true;
            c.Full = equip ? 3 : 2;
            return false;
        }

        static void Give(Change c, int typeId, long count)
        {
            int before = c.R.Bag.Count;
            BagItem i = Give(c.S.Server.Players, c.R, typeId, count);
            if (c.R.Bag.Count > before)
                c.Added.AddRange(c.R.Bag.GetRange(before, c.R.Bag.Count - before));
            else
                c.Changed[i.Id] = i;
        }

        // Takes count of an item type off its stacks (a stack taken to 0 goes); the caller checked there are enough.
        static void Take(Change c, int typeId, long count)
        {
            foreach (BagItem i in c.R.Bag.ToArray())
            {
                if (count == 0 || i.TypeId != typeId) continue;
                long n = Math.Min(count, i[ItemPropertyDef.count]);
                i[ItemPropertyDef.count] -= n;
                count -= n;
                Remove(c, i, i[ItemPropertyDef.count] == 0);
            }
        }

        static void Remove(Change c, BagItem i, bool gone)
        {
            if (gone)
            {
                c.R.Bag.Remove(i);
                c.Removed.Add(i);
            }
            else
            {
                c.Changed[i.Id] = i;
            }
        }

        static bool Pay(Change c, RolePropertyDef currency, long amount)
        {
            if (c.R[currency] < amount) return false;
            c.R[currency] -= amount;
            c.RoleChanged.Add(currency);
            return true;
        }

        // Stats of equipment, talismans and jewellery: item_base's base value, plus item_delta_data's growth for each
        // level past 1, plus the refine bonus (181-189) on the stat it raises, plus talents the level has unlocked.
        public static void Restat(BagItem i)
        {
            Dictionary<string, string> cfg = Config.Item(i.TypeId);
            int main = Config.Int(cfg, "mainType");
            if (main != (int)ItemMainType.equip && main != (int)ItemMainType.tailisman) return;
            long level = i[ItemPropertyDef.level];
            JsonElement delta;
            bool hasDelta = Config.Json("item_delta_data").TryGetProperty(i.TypeId.ToString(), out delta);
            for (int col = 12; col <= 40; col++)
            {
                int baseId = col < 27 ? 31 + col - 12 : col < 36 ? 51 + col - 27 : 61 + col - 36;
                int id = baseId <= 37 ? baseId + 160 : baseId <= 39 ? baseId + 166 : baseId <= 45 ? baseId + 158 : baseId + 160;
                int deltaId = id == 204 || id == 205 ? 0 : id - 120;
                JsonElement d;
                long value = (long)Config.Number(cfg, col);
                if (hasDelta && deltaId > 0 && delta.TryGetProperty(deltaId.ToString(), out d))
                    value += (long)(d.GetDouble() * (level - 1));
                if (value != 0 || (id >= 191 && id <= 205))
                    i.Data[id] = value;
            }
            foreach (KeyValuePair<int, int> r in RefineTarget)
            {
                i.Data[r.Key] = i.Data.ContainsKey(r.Key) ? i.Data[r.Key] : 0;
                if (r.Value > 0) i.Data[r.Value] += i.Data[r.Key];
            }
            string talents = cfg["talent_list"];
            if (talents.Length == 0) return;
            foreach (string t in talents.Split('/'))
            {
                string[] parts = t.Split('|');
                JsonElement talent = Config.Json("talisman_talent_detail").GetProperty(parts[0]);
                if (level < int.Parse(parts[1])) continue;
                int id = (int)Enum.Parse(typeof(ItemPropertyDef), Camel(talent.GetProperty("effect_property").GetString()));
                i.Data[id] = i.Data.GetValueOrDefault(id) + (long)talent.GetProperty("effect_value").GetDouble();
            }
        }

        // Refine property -> the stat it adds to (0: shown on its own).
        static readonly Dictionary<int, int> RefineTarget = new Dictionary<int, int>
        {
            { 181, 191 }, { 182, 195 }, { 183, 193 }, { 184, 194 }, { 185, 197 }, { 186, 196 }, { 187, 0 }, { 188, 0 }, { 189, 192 },
        };

        static string Camel(string snake)
        {
            string[] parts = snake.Split('_');
            for (int k = 1; k < parts.Length; k++)
                parts[k] = char.ToUpperInvariant(parts[k][0]) + parts[k].Substring(1);
            return string.Concat(parts);
        }

        // ---- equipment ----

        // SEND_EQUIP_UPGRADE {equip_id, equip_order, is_auto}: a level for equip_upgrade_base_cost's silver and
        // upgrade items; auto goes on while both last. Reply {old_level, new_level, is_auto}.
        static eMsgResponseType UpgradeEquip(Change c)
        {
            BagItem i = c.R.FindItem(c.Long("equip_id"));
            if (i == null) return eMsgResponseType.noItem;
            Dictionary<string, string> cfg = Config.Item(i.TypeId);
            long old = i[ItemPropertyDef.level];
            bool auto = (string)c.Msg["is_auto"] == "1";
            eMsgResponseType result = eMsgResponseType.success;
            while (i[ItemPropertyDef.level] < Config.Int(cfg, "topLevel"))
            {
                JsonElement cost = Config.Json("equip_upgrade_base_cost").GetProperty(cfg["rarity"])[(int)i[ItemPropertyDef.level] - 1];
                int item = cost.GetProperty("need_item").GetInt32(), money = cost.GetProperty("need_money").GetInt32();
                if (c.R.CountOf(UpgradeItem) < item) result = eMsgResponseType.noEnoughItem;
                else if (c.R[RolePropertyDef.silverCoin] < money) result = eMsgResponseType.noEnoughSilver;
                if (result != eMsgResponseType.success) break;
                Take(c, UpgradeItem, item);
                Pay(c, RolePropertyDef.silverCoin, money);
                i[ItemPropertyDef.level]++;
                if (!auto) break;
            }
            if (i[ItemPropertyDef.level] == old)
                return result == eMsgResponseType.success ? eMsgResponseType.outofLimit : result;
            Restat(i);
            c.Changed[i.Id] = i;
            c.Reply["old_level"] = old;
            c.Reply["new_level"] = i[ItemPropertyDef.level];
            c.Reply["is_auto"] = auto ? 1 : 0;
            return eMsgResponseType.success;
        }

        // MsgAutoUpgradeEquipReq {order}: the equipment the hero at that lineup order wears goes up a level at a time, the
        // lowest piece first, for the single upgrade's cost, while silver and upgrade items last (a hero wearing nothing is
        // refused with noPrecondition, all at the top level with outofLimit). Reply upgrade_list{n:{type_id,
        // old_level, new_level, cost_item, cost_money}}, total_cost_item, total_cost_money.
        static eMsgResponseType AutoUpgradeEquip(Change c)
        {
            long order = c.Long("order");
            List<BagItem> worn = c.R.Bag.FindAll(i => order > 0 && i[ItemPropertyDef.equipOrder] == order &&
                Config.Int(Config.Item(i.TypeId), "mainType") == (int)ItemMainType.equip);
            Dictionary<BagItem, long[]> ups = new Dictionary<BagItem, long[]>();
            eMsgResponseType result = worn.Count == 0 ? eMsgResponseType.noPrecondition : eMsgResponseType.outofLimit;
            while (true)
            {
                BagItem i = worn.FindAll(w => w[ItemPropertyDef.level] < Config.Int(Config.Item(w.TypeId), "topLevel"))
                    .OrderBy(w => w[ItemPropertyDef.level]).FirstOrDefault();
                if (i == null) break;
                JsonElement cost = Config.Json("equip_upgrade_base_cost").GetProperty(Config.Item(i.TypeId)["rarity"])[(int)i[ItemPropertyDef.level] - 1];
                int item = cost.GetProperty("need_item").GetInt32(), money = cost.GetProperty("need_money").GetInt32();
                if (c.R.CountOf(UpgradeItem) < item) result = eMsgResponseType.noEnoughItem;
                else if (c.R[RolePropertyDef.silverCoin] < money) result = eMsgResponseType.noEnoughSilver;
                else result = eMsgResponseType.success;
                if (result != eMsgResponseType.success) break;
                Take(c, UpgradeItem, item);
                Pay(c, RolePropertyDef.silverCoin, money);
                if (!ups.ContainsKey(i)) ups[i] = new long[] { i[ItemPropertyDef.level], 0, 0 };
                ups[i][1] += item;
                ups[i][2] += money;
                i[ItemPropertyDef.level]++;
            }
            if (ups.Count == 0) return result;
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (KeyValuePair<BagItem, long[]> u in ups)
            {
                Restat(u.Key);
                c.Changed[u.Key.Id] = u.Key;
                list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "type_id", u.Key.TypeId }, { "old_level", u.Value[0] },
                    { "new_level", u.Key[ItemPropertyDef.level] }, { "cost_item", u.Value[1] }, { "cost_money", u.Value[2] } };
            }
            c.Reply["upgrade_list"] = list;
            c.Reply["total_cost_item"] = ups.Values.Sum(u => u[1]);
            c.Reply["total_cost_money"] = ups.Values.Sum(u => u[2]);
            return eMsgResponseType.success;
        }

        // eMsgEventID_ItemRefine {equip_id, equip_order, type, count}: count rolls of the three refine properties the
        // refine screen shows, each costing a refine stone (type 1 also 1000 silver, type 2 also 10 gold); a value stays
        // within 0 and the top value for the item's level. Reply intensify_result{property: change}, kept until saved.
        static eMsgResponseType RefineEquip(Change c)
        {
            BagItem i = c.R.FindItem(c.Long("equip_id"));
            if (i == null) return eMsgResponseType.noItem;
            int type = int.Parse((string)c.Msg["type"]), count = int.Parse((string)c.Msg["count"]);
            Dictionary<string, string> cfg = Config.Item(i.TypeId);
            int subType = Config.Int(cfg, "subType");
            if (subType < 1 || subType > 5 || type < 0 || type > 2 || count < 1) return eMsgResponseType.illegalParams;
            if (c.R.CountOf(RefineStone) < count) return eMsgResponseType.noEnoughItem;
            if (type == 1 && !Pay(c, RolePropertyDef.silverCoin, 1000L * count)) return eMsgResponseType.noEnoughSilver;
            if (type == 2 && !Pay(c, RolePropertyDef.goldCoin, 10L * count)) return eMsgResponseType.noEnoughGold;
            Take(c, RefineStone, count);
            Dictionary<int, long> roll = new Dictionary<int, long>();
            Dictionary<string, object> shown = new Dictionary<string, object>();
            long level = i[ItemPropertyDef.level];
            foreach (JsonProperty p in Config.Json("equip_intensify_top_value_base")[subType - 1].GetProperty(cfg["rarity"]).EnumerateObject())
            {
                int id = int.Parse(p.Name);
                long top = (long)(p.Value.GetDouble() + Config.Json("equip_intensify_top_value_plus")[subType - 1]
                    .GetProperty(cfg["rarity"]).GetProperty(p.Name).GetDouble() * (level - 1));
                long now = i.Data.GetValueOrDefault(id), value = now;
                for (int n = 0; n < count; n++)
                    value = Math.Max(0, Math.Min(top, value + Random.Shared.Next(type == 2 ? 0 : type - 3, 6 + type)));
                roll[id] = value - now;
                shown[p.Name] = value - now;
            }
            c.R.RefineRolls[i.Id] = roll;
            c.Reply["intensify_result"] = shown;
            return eMsgResponseType.success;
        }

        // eMsgEventID_ItemRefineSave {equip_id, equip_order}: the last roll becomes the item's.
        static eMsgResponseType SaveRefine(Change c)
        {
            BagItem i = c.R.FindItem(c.Long("equip_id"));
            Dictionary<int, long> roll;
            if (i == null || !c.R.RefineRolls.TryGetValue(i.Id, out roll)) return eMsgResponseType.noPrecondition;
            foreach (KeyValuePair<int, long> r in roll)
                i.Data[r.Key] = i.Data.GetValueOrDefault(r.Key) + r.Value;
            c.R.RefineRolls.Remove(i.Id);
            Restat(i);
            c.Changed[i.Id] = i;
            return eMsgResponseType.success;
        }

        // eMOC_exchange_equip {src_id, src_order, des_order}: the item goes to des_order; what des_order wore in that
        // slot goes where the item came from.
        static eMsgResponseType ChangeOrder(Change c)
        {
            BagItem i = c.R.FindItem(c.Long("src_id"));
            long des = c.Long("des_order");
            if (i == null) return eMsgResponseType.noItem;
            if (des < 0 || des > 6) return eMsgResponseType.errorOrder;
            int index = Config.Int(Config.Item(i.TypeId), "equipIndex");
            BagItem worn = c.R.Bag.Find(o => o != i && o[ItemPropertyDef.equipOrder] == des && des > 0
                && Config.Int(Config.Item(o.TypeId), "equipIndex") == index);
            if (worn != null)
            {
                worn[ItemPropertyDef.equipOrder] = i[ItemPropertyDef.equipOrder];
                c.Changed[worn.Id] = worn;
            }
            i[ItemPropertyDef.equipOrder] = des;
            c.Changed[i.Id] = i;
            return eMsgResponseType.success;
        }

        // SEND_EQUIP_COMPOSE {drawing_item}: equip_compose_formula takes the drawing, its material and silver.
        static eMsgResponseType Compose(Change c)
        {
            string drawing = (string)c.Msg["drawing_item"];
            JsonElement f;
            if (!Config.Json("equip_compose_formula").TryGetProperty(drawing, out f)) return eMsgResponseType.illegalParams;
            int material = f.GetProperty("material_item").GetInt32(), need = f.GetProperty("cost_material").GetInt32();
            if (c.R.CountOf(int.Parse(drawing)) < 1 || c.R.CountOf(material) < need) return eMsgResponseType.noEnoughItem;
            if (!Fits(c, f.GetProperty("output_item").GetInt32(), 1)) return eMsgResponseType.noPrecondition;
            if (!Pay(c, RolePropertyDef.silverCoin, f.GetProperty("cost_silver").GetInt32())) return eMsgResponseType.noEnoughSilver;
            Take(c, int.Parse(drawing), 1);
            Take(c, material, need);
            Give(c, f.GetProperty("output_item").GetInt32(), 1);
            return eMsgResponseType.success;
        }

        // ---- talismans and jewellery ----

        static JsonElement TalismanLevel(int subType, string rarity, long level)
        {
            return Config.Json("talisman_upgrade_cost").GetProperty(subType.ToString()).GetProperty(rarity)[(int)level - 1];
        }

        // eMEIUpgradeTalisman {talisman_order, talisman_id, item_list{n:{id, order}}}: the fed talismans' exp (their own,
        // their current, and every level they passed) raises the talisman, at talisman_upgrade_cost's silver per point.
        static eMsgResponseType FeedTalisman(Change c)
        {
            BagItem t = c.R.FindItem(c.Long("talisman_id"));
            if (t == null) return eMsgResponseType.noItem;
            Dictionary<string, string> cfg = Config.Item(t.TypeId);
            int subType = Config.Int(cfg, "subType"), top = Config.Int(cfg, "topLevel");
            List<BagItem> food = new List<BagItem>();
            long exp = 0;
            foreach (object o in ((Dictionary<string, object>)c.Msg["item_list"]).Values)
            {
                BagItem f = c.R.FindItem(long.Parse((string)((Dictionary<string, object>)o)["id"]));
                if (f == null || f == t || food.Contains(f) || f[ItemPropertyDef.equipOrder] != 0) return eMsgResponseType.illegalParams;
                Dictionary<string, string> fc = Config.Item(f.TypeId);
                exp += Config.Int(fc, "itemExp") + f[ItemPropertyDef.curExp];
                for (int lv = 1; lv < f[ItemPropertyDef.level]; lv++)
                    exp += TalismanLevel(Config.Int(fc, "subType"), fc["rarity"], lv).GetProperty("exp").GetInt32();
                food.Add(f);
            }
            if (food.Count == 0) return eMsgResponseType.illegalParams;
            long level = t[ItemPropertyDef.level], cur = t[ItemPropertyDef.curExp], silver = 0;
            for (long left = exp; left > 0 && level < top; )
            {
                JsonElement step = TalismanLevel(subType, cfg["rarity"], level);
                long used = Math.Min(left, step.GetProperty("exp").GetInt32() - cur);
                silver += used * step.GetProperty("money_rate").GetInt32();
                left -= used;
                cur += used;
                if (cur == step.GetProperty("exp").GetInt32()) { level++; cur = 0; }
            }
            if (!Pay(c, RolePropertyDef.silverCoin, silver)) return eMsgResponseType.noEnoughSilver;
            foreach (BagItem f in food)
                Remove(c, f, true);
            t[ItemPropertyDef.level] = level;
            t[ItemPropertyDef.curExp] = cur;
            Restat(t);
            c.Changed[t.Id] = t;
            return eMsgResponseType.success;
        }

        // TALISMAN_INTENSIFY {order, id}: a refine level (to 30) for talisman_intensify_cost's silver and items: the
        // horse or book refine item for quality 1, copies of the talisman otherwise.
        static eMsgResponseType RefineTalisman(Change c)
        {
            BagItem t = c.R.FindItem(c.Long("id"));
            if (t == null) return eMsgResponseType.noItem;
            Dictionary<string, string> cfg = Config.Item(t.TypeId);
            int subType = Config.Int(cfg, "subType"), quality = Config.Int(cfg, "quality");
            long level = t[ItemPropertyDef.intensifyLevel];
            if (level >= 30) return eMsgResponseType.outofLimit;
            JsonElement cost = Config.Json("talisman_intensify_cost").GetProperty(subType.ToString())[quality - 1].GetProperty(level.ToString());
            int need = cost.GetProperty("need_item").GetInt32();
            int material = quality == 1 ? (subType == (int)ItemSubType.horse ? HorseRefineItem : BookRefineItem) : t.TypeId;
            List<BagItem> copies = c.R.Bag.FindAll(o => o.TypeId == material && o != t && o[ItemPropertyDef.equipOrder] == 0);
            if (quality == 1 ? c.R.CountOf(material) < need : copies.Count < need) return eMsgResponseType.noEnoughItem;
            if (!Pay(c, RolePropertyDef.silverCoin, cost.GetProperty("need_money").GetInt32())) return eMsgResponseType.noEnoughSilver;
            if (quality == 1)
                Take(c, material, need);
            else
                for (int n = 0; n < need; n++) Remove(c, copies[n], true);
            t[ItemPropertyDef.intensifyLevel] = level + 1;
            c.Changed[t.Id] = t;
            return eMsgResponseType.success;
        }

        // USE_ITEM_LEVELUP {order, id}: a jewellery level for jewellery_upgrade_cost's silver and hammers.
        static eMsgResponseType UpgradeJewellery(Change c)
        {
            BagItem j = c.R.FindItem(c.Long("id"));
            if (j == null) return eMsgResponseType.noItem;
            Dictionary<string, string> cfg = Config.Item(j.TypeId);
            if (j[ItemPropertyDef.level] >= Config.Int(cfg, "topLevel")) return eMsgResponseType.outofLimit;
            JsonElement cost = Config.Json("jewellery_upgrade_cost").GetProperty(cfg["rarity"])[(int)j[ItemPropertyDef.level] - 1];
            if (c.R.CountOf(Hammer) < cost.GetProperty("need_item").GetInt32()) return eMsgResponseType.noEnoughItem;
            if (!Pay(c, RolePropertyDef.silverCoin, cost.GetProperty("need_money").GetInt32())) return eMsgResponseType.noEnoughSilver;
            Take(c, Hammer, cost.GetProperty("need_item").GetInt32());
            j[ItemPropertyDef.level]++;
            Restat(j);
            c.Changed[j.Id] = j;
            return eMsgResponseType.success;
        }

        // ---- props ----

        // EREQUEST_USE_ITEM {item_id, item_count, des_id, extra_data}: a food item adds its strength or energy; a
        // select bag gives the select_bag_inclusion entry whose order is extra_data. Reply plus_data{n:{object_type,
        // attach_type, attach_count}}.
        static eMsgResponseType UseItem(Change c)
        {
            BagItem i = c.R.FindItem(c.Long("item_id"));
            long count = c.Long("item_count");
            if (i == null) return eMsgResponseType.noItem;
            if (count < 1 || i[ItemPropertyDef.count] < count) return eMsgResponseType.noEnoughItem;
            Dictionary<string, string> cfg = Config.Item(i.TypeId);
            Dictionary<string, object> gains = new Dictionary<string, object>();
            int use = Config.Int(cfg, "canUse");
            if (use == (int)ItemCanUseType.normal)
            {
                foreach (RolePropertyDef p in new[] { RolePropertyDef.strength, RolePropertyDef.energy })
                {
                    long plus = Config.Int(cfg, p == RolePropertyDef.strength ? "strengthPlus" : "energyPlus") * count;
                    if (plus == 0) continue;
                    c.R[p] += plus;
                    c.RoleChanged.Add(p);
                    gains[(gains.Count + 1).ToString()] = Gain((int)p, plus);
                }
            }
            else if (use == (int)ItemCanUseType.selectBag)
            {
                JsonElement chosen = default(JsonElement);
                foreach (JsonElement e in Config.Json("select_bag_inclusion").GetProperty(i.TypeId.ToString()).GetProperty("inclusion").EnumerateArray())
                    if (e.GetProperty("order").GetInt32().ToString() == (string)c.Msg["extra_data"]) chosen = e;
                if (chosen.ValueKind == JsonValueKind.Undefined || count != 1) return eMsgResponseType.illegalParams;
                if (!Fits(c, chosen.GetProperty("attach_type").GetInt32(), chosen.GetProperty("attach_count").GetInt32())) return eMsgResponseType.noPrecondition;
                Give(c, chosen.GetProperty("attach_type").GetInt32(), chosen.GetProperty("attach_count").GetInt32());
                gains["1"] = Gain(chosen.GetProperty("attach_type").GetInt32(), chosen.GetProperty("attach_count").GetInt32());
            }
            else
            {
                return eMsgResponseType.illegalParams;
            }
            i[ItemPropertyDef.count] -= count;
            Remove(c, i, i[ItemPropertyDef.count] == 0);
            c.Reply["plus_data"] = gains;
            return eMsgResponseType.success;
        }

        static Dictionary<string, object> Gain(int type, long count)
        {
            return new Dictionary<string, object> { { "object_type", (int)ObjectType.item }, { "attach_type", type }, { "attach_count", count } };
        }

        // reqRoleBuyGoldCoin {item_type_id}: one strength (1100003) or energy (1100006) food for gold, priced by how many
        // were bought before (strength/energy_item_price_config), up to the VIP level's daily limit.
        static eMsgResponseType BuyFood(Change c)
        {
            int typeId = int.Parse((string)c.Msg["item_type_id"]);
            bool strength = typeId == 1100003;
            if (!strength && typeId != 1100006) return eMsgResponseType.illegalParams;
            RolePropertyDef bought = strength ? RolePropertyDef.buyStrengthItemCount : RolePropertyDef.buyEnergyItemCount;
            if (c.R[bought] >= VipLimit(c.R, strength ? VipProperty.strengthItemBuyCountLimit : VipProperty.energyItemBuyCountLimit))
                return eMsgResponseType.outofLimit;
            if (!Fits(c, typeId, 1)) return eMsgResponseType.noPrecondition;
            JsonElement prices = Config.Json(strength ? "strength_item_price_config" : "energy_item_price_config");
            int price = prices[(int)Math.Min(c.R[bought], prices.GetArrayLength() - 1)].GetInt32();
            if (!Pay(c, RolePropertyDef.goldCoin, price)) return eMsgResponseType.noEnoughGold;
            c.R[bought]++;
            c.RoleChanged.Add(bought);
            Give(c, typeId, 1);
            return eMsgResponseType.success;
        }

        // The VIP table the game server sends in its config (config_list 1): vip level -> VipProperty -> value, one line a
        // column with its values for VIP 0 to 4. The fight screen reads its speeds and whether an uncleared tollgate can be
        // skipped; the training ground its entries bought a day; the campaign, whether sweeps cool down, tollgate attempts and
        // elite fights bought a day; group buying its purchases per tier, the mid-autumn event its gift bags, the treasure hunt
        // its free hunts a day, the three visits the visits bought a day; VIPUI compares the perk columns between levels and reads a level's bag: its price in gold, and
        // its prize, silver worth a hundred times the price; VIPTeHuiUI a level's special bag: its sale price (24), its
        // original price (25) and its prize (26), items 1090001.
        static readonly Dictionary<VipProperty, int[]> VipColumns = new Dictionary<VipProperty, int[]>
        {
            { VipProperty.ChargeGold, new[] { 0, 60, 300, 1000, 2000 } },
            { VipProperty.strengthItemBuyCountLimit, new[] { 2, 2, 2, 2, 2 } },
            { VipProperty.energyItemBuyCountLimit, new[] { 2, 2, 2, 2, 2 } },
            { VipProperty.changeGoldCountPerDay, new[] { 5, 5, 5, 5, 5 } },
            { VipProperty.fightSpeedRate, new[] { 1, 2, 3, 3, 3 } },
            { VipProperty.fightSkip, new[] { 0, 0, 1, 1, 1 } },
            { VipProperty.tollgate10NoCd, new[] { 0, 0, 0, 1, 1 } },
            { VipProperty.tiaozhanling, new[] { 0, 1, 2, 3, 3 } },
            { VipProperty.eliteBuyFightCount, new[] { 1, 2, 3, 4, 4 } },
            { VipProperty.buyTuangouCount, new[] { 1, 2, 3, 3, 3 } },
            { VipProperty.buyQixiBagLimit, new[] { 2, 2, 2, 2, 2 } },
            { VipProperty.qmxbFreeSeekCount, new[] { 1, 1, 2, 2, 2 } },
            { VipProperty.buySangumaoluCount, new[] { 1, 2, 3, 3, 3 } },
            { VipProperty.MysticalRefreshLimit, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.SpiritRefreshLimit, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.ExploitRefreshLimit, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.shachangdianbingBuyCount, new[] { 1, 1, 1, 1, 1 } },
            { VipProperty.cangbaotuBuyCount, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.loyalFreeVisitCount, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.randomCardCount, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.buyClanBossAttackCount, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.buyClanPVPAttackCount, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.vipBagTypeId, new[] { 0, 0, 0, 0, 0 } },
            { VipProperty.vipBagPrice, new[] { 0, 50, 200, 500, 800 } },
            { VipProperty.SpecialVipBagPrice, new[] { 10, 50, 100, 200, 300 } },
            { VipProperty.SpecialVipBagPrice2, new[] { 20, 100, 200, 400, 600 } },
        };

        public static readonly Dictionary<string, object> VipTable = BuildVipTable();

        static Dictionary<string, object> BuildVipTable()
        {
            Dictionary<string, object> table = new Dictionary<string, object>();
            for (int level = 0; level < 5; level++)
            {
                Dictionary<string, object> row = new Dictionary<string, object>();
                foreach (KeyValuePair<VipProperty, int[]> c in VipColumns)
                    row[((int)c.Key).ToString()] = c.Value[level];
                row[((int)VipProperty.vipBagPrize).ToString()] = new Dictionary<string, object> { { "1", new Dictionary<string, object>
                    { { "object_type", (int)ObjectType.silverCoin }, { "attach_type", 0 }, { "attach_count", VipColumns[VipProperty.vipBagPrice][level] * 100 } } } };
                row[((int)VipProperty.SpecialVipBagPrize).ToString()] = new Dictionary<string, object> { { "1", new Dictionary<string, object>
                    { { "object_type", (int)ObjectType.item }, { "attach_type", 1090001 }, { "attach_count", 2 * (level + 1) } } } };
                table[level.ToString()] = row;
            }
            return table;
        }

        public static long VipLimit(Role r, VipProperty p)
        {
            object level;
            if (!VipTable.TryGetValue(r[RolePropertyDef.vipLevel].ToString(), out level)) return 0;
            object limit;
            return ((Dictionary<string, object>)level).TryGetValue(((int)p).ToString(), out limit) ? Convert.ToInt64(limit) : 0;
        }
    }

    // The client's item_base rows (by type id, column name -> text) and json configs, read once from its Resources/.
    public static class Config
    {
        static readonly Dictionary<string, JsonElement> json = new Dictionary<string, JsonElement>();
        static Dictionary<int, Dictionary<string, string>> items;
        static string[] itemColumns;

        static string File(string rel)
        {
            string dir = Environment.GetEnvironmentVariable("GAMESERVER_RESOURCES");
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); dir == null && d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources", "Config"))) dir = Path.Combine(d.FullName, "Resources");
            return Path.Combine(dir ?? "Resources", "Config", rel);
        }

        public static JsonElement Json(string name)
        {
            lock (json)
            {
                JsonElement e;
                if (!json.TryGetValue(name, out e))
                    json[name] = e = JsonDocument.Parse(System.IO.File.ReadAllText(File(Path.Combine("json_config", name + ".json")))).RootElement;
                return e;
            }
        }

        public static Dictionary<string, string> Item(int typeId)
        {
            lock (json)
            {
                if (items == null)
                {
                    items = new Dictionary<int, Dictionary<string, string>>();
                    string[] lines = System.IO.File.ReadAllLines(File(Path.Combine("csv_config", "item_base.csv")));
                    itemColumns = lines[0].Split(',');
                    for (int n = 1; n < lines.Length; n++)
                    {
                        string[] cells = lines[n].Split(',');
                        if (cells.Length != itemColumns.Length) continue;
                        Dictionary<string, string> row = new Dictionary<string, string>();
                        for (int k = 0; k < cells.Length; k++) row[itemColumns[k]] = cells[k];
                        items[int.Parse(cells[0])] = row;
                    }
                }
                return items[typeId];
            }
        }

        public static int Int(Dictionary<string, string> row, string column)
        {
            return int.Parse(row[column], CultureInfo.InvariantCulture);
        }

        public static double Number(Dictionary<string, string> row, int column)
        {
            return double.Parse(row[itemColumns[column]], CultureInfo.InvariantCulture);
        }
    }
}
