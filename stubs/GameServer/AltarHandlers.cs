// The altar, as ResolveAltarUIHandle reads it: heroes out of the lineup and equipment not worn resolved into spirit coins (and
// the equipment's silver), for the spirit shop beside it; a hero or piece of equipment reverted to a fresh one with the refund RevertPreview shows.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public static class AltarHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMsgResolve] = Resolve;
            server.Events[eMsgEventID.eMsgRevert] = Revert;
        }

        // {type, id_list{n: id}}: up to four idle heroes (type 1: not the role's own, not in the lineup or a cheer slot) or pieces of
        // equipment not worn (type 3: weapons to shields) go; prize: spirit coins (recovery_cortege_config by the hero's rarity;
        // recovery_equip_config's count by the equipment's rarity) and the equipment's silver.
        static void Resolve(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            Dictionary<string, object> ids = msg.ContainsKey("id_list") ? msg["id_list"] as Dictionary<string, object> : null;
            bool hero = msg["type"] as string == "1";
            List<Cortege> heroes = new List<Cortege>();
            List<BagItem> items = new List<BagItem>();
            eMsgResponseType result = eMsgResponseType.success;
            long spirit = 0, silver = 0;
            lock (s.Server.Players.Lock)
            {
                JsonElement table = Config.Json(hero ? "recovery_cortege_config" : "recovery_equip_config"), gain;
                if (!hero && msg["type"] as string != "3" || ids == null || ids.Count == 0 || ids.Count > 4) result = eMsgResponseType.illegalParams;
                else
                    foreach (object id in ids.Values)
                    {
                        Cortege c = hero ? r.Corteges.Find(h => h.Id.ToString() == id as string && h[cortegePropertyDef.equipOrder] == 0 && h[cortegePropertyDef.cheerOrder] == 0) : null;
                        BagItem i = hero ? null : r.Bag.Find(o => o.Id.ToString() == id as string && o[ItemPropertyDef.equipOrder] == 0 &&
                            Config.Int(Config.Item(o.TypeId), "subType") >= 1 && Config.Int(Config.Item(o.TypeId), "subType") <= 5);
                        if (c == null && i == null || heroes.Contains(c) || items.Contains(i)) { result = eMsgResponseType.illegalParams; break; }
                        if (hero) heroes.Add(c); else items.Add(i);
                        string rarity = hero ? HeroConfig.Cortege(c.TypeId, cortegePropertyDef.rarity).ToString() : Config.Item(i.TypeId)["rarity"];
                        if (!table.TryGetProperty(rarity, out gain)) continue;
                        spirit += hero ? gain.GetInt64() : gain.GetProperty("count").GetInt64();
                        if (!hero) silver += gain.GetProperty("silver").GetInt64();
                    }
                if (result == eMsgResponseType.success)
                {
                    foreach (Cortege c in heroes) r.Corteges.Remove(c);
                    foreach (BagItem i in items) r.Bag.Remove(i);
                    r[RolePropertyDef.spiritCoin] += spirit;
                    r[RolePropertyDef.silverCoin] += silver;
                }
            }
            if (result != eMsgResponseType.success)
            {
                s.SendCommon(eMsgRequestType.resolveAltar, result, new Dictionary<string, object>());
                return;
            }
            HeroHandlers.RemoveCorteges(s, heroes);
            foreach (BagItem i in items)
                s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", i.Id }, { "type_id", i.TypeId } });
            s.SendRoleAttributes(r, RolePropertyDef.spiritCoin, RolePropertyDef.silverCoin);
            Dictionary<string, object> prize = new Dictionary<string, object> { { "1", ActivityHandlers.PrizeData(new Prize { Type = (int)ObjectType.spiritCoin, Count = spirit }) } };
            if (silver > 0) prize["2"] = ActivityHandlers.PrizeData(new Prize { Type = (int)ObjectType.silverCoin, Count = silver });
            s.SendCommon(eMsgRequestType.resolveAltar, result, new Dictionary<string, object> { { "prize", prize } });
        }

        static int Ceil(double v, string rate)
        {
            return (int)Math.Ceiling((float)(v * Config.Json("recovery_config_data").GetProperty(rate).GetDouble() / 100));
        }

        static int Sum(string table, int rows, string column)
        {
            int n = 0;
            for (int j = 0; j < rows; j++) n += Config.Json(table)[j].GetProperty(column).GetInt32();
            return n;
        }

        // {type 1, id}: an idle hero goes back as a fresh card of its type; its levels, skills and advances come back as exp items
        // (1090005, one per 4500 exp), silver, advance tokens (1090003), cards and advance items. {type 3, id}: equipment not worn
        // goes back as a fresh piece; its levels (equip_upgrade_all_cost) come back as upgrade items (1090001) and silver, its refines
        // as refine stones (1090002); a horse or book's exp as silver and an exp item, its intensifies as silver and their items.
        static void Revert(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            Players players = s.Server.Players;
            Cortege c = null;
            BagItem item = null;
            List<Prize> refund = null;
            lock (players.Lock)
            {
                if (msg["type"] as string == "1")
                    c = r.Corteges.Find(h => h.Id.ToString() == msg["id"] as string && h[cortegePropertyDef.equipOrder] == 0 && h[cortegePropertyDef.cheerOrder] == 0);
                else if (msg["type"] as string == "3")
                    item = r.Bag.Find(o => o.Id.ToString() == msg["id"] as string && o[ItemPropertyDef.equipOrder] == 0 &&
                        Config.Int(Config.Item(o.TypeId), "subType") >= 1 && Config.Int(Config.Item(o.TypeId), "subType") <= 7);
                if (c != null) { refund = HeroRefund(c); r.Corteges.Remove(c); }
                if (item != null) { refund = Config.Int(Config.Item(item.TypeId), "subType") <= 5 ? EquipRefund(item) : TalismanRefund(item); r.Bag.Remove(item); }
            }
            if (refund == null)
            {
                s.SendCommon(eMsgRequestType.revertAltar, eMsgResponseType.illegalParams, new Dictionary<string, object>());
                return;
            }
            if (c != null) HeroHandlers.RemoveCorteges(s, new List<Cortege> { c });
            else s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", item.Id }, { "type_id", item.TypeId } });
            Dictionary<string, object> prize = new Dictionary<string, object>();
            lock (players.Lock)
                foreach (Prize p in refund)
                {
                    RolePush.Grant(s, players, r, p.Type, p.Attach, (int)p.Count);
                    prize[(prize.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                }
            s.SendCommon(eMsgRequestType.revertAltar, eMsgResponseType.success, new Dictionary<string, object> { { "prize", prize } });
        }

        static List<Prize> HeroRefund(Cortege c)
        {
            List<Prize> refund = new List<Prize>();
            int level = (int)c[cortegePropertyDef.level], advance = (int)c[cortegePropertyDef.advanceLevel], silver = 0;
            if (level > 1)
            {
                int exp = Sum("cortege_experience", level - 1, "need_exp"), lvSilver = 0;
                for (int j = 0; j < level - 1; j++)
                    lvSilver += Config.Json("cortege_experience")[j].GetProperty("need_exp").GetInt32() * Config.Json("cortege_experience")[j].GetProperty("silver_rate").GetInt32();
                int items = Ceil(exp + c[cortegePropertyDef.curExp], "cortege_level_to_experience") / 4500;
                if (items > 0) refund.Add(new Prize { Type = (int)ObjectType.item, Attach = 1090005, Count = items });
                silver = Ceil(lvSilver, "cortege_level_to_silver_coin");
            }
            if (c[cortegePropertyDef.awakeSkillLevel] > 1)
                silver += Ceil(Sum("skill_enhance_cost_learned", (int)c[cortegePropertyDef.awakeSkillLevel] - 1, "silver_coin"), "cortege_skill_level_to_silver_coin");
            if (c[cortegePropertyDef.talentSkillLevel] > 1)
                silver += Ceil(Sum("skill_enhance_cost_protogenic", (int)c[cortegePropertyDef.talentSkillLevel] - 1, "silver_coin"), "cortege_skill_level_to_silver_coin");
            if (advance > 0)
            {
                JsonElement other;
                if (Config.Json("cortege_advance_need_other").TryGetProperty(c.TypeId.ToString(), out other))
                    for (int j = 0; j < advance; j++)
                        if (other[j].ValueKind == JsonValueKind.Object)
                            refund.Add(new Prize { Type = other[j].GetProperty("object_type").GetInt32(), Attach = other[j].GetProperty("attach_type").GetInt32(), Count = other[j].GetProperty("attach_count").GetInt32() });
                silver += Ceil(Sum("cortege_advance_need", advance, "silver_coin"), "cortege_advance_level_to_silver_coin");
                int tokens = Ceil(Sum("cortege_advance_need", advance, "tokens"), "cortege_advance_level_to_tokens");
                int cards = Ceil(Sum("cortege_advance_need", advance, "cards"), "cortege_advance_level_to_cards");
                if (tokens > 0) refund.Add(new Prize { Type = (int)ObjectType.item, Attach = 1090003, Count = tokens });
                if (cards > 0) refund.Add(new Prize { Type = (int)ObjectType.cortege, Attach = c.TypeId, Count = cards });
            }
            if (silver > 0) refund.Add(new Prize { Type = (int)ObjectType.silverCoin, Count = silver });
            refund.Add(new Prize { Type = (int)ObjectType.cortege, Attach = c.TypeId, Count = 1 });
            return refund;
        }

        static List<Prize> EquipRefund(BagItem i)
        {
            List<Prize> refund = new List<Prize>();
            JsonElement all = Config.Json("equip_upgrade_all_cost");
            double expectation = all.GetProperty("expectation").GetDouble();
            int level = (int)i[ItemPropertyDef.level], silver = 0;
            if (level > 1)
            {
                JsonElement cost = all.GetProperty(Config.Item(i.TypeId)["rarity"]).GetProperty((level - 1).ToString());
                int items = (int)Math.Ceiling((float)(Ceil(cost.GetProperty("need_item").GetInt32(), "equip_level_to_upgrade_item") * expectation));
                silver = (int)Math.Ceiling((float)(Ceil(cost.GetProperty("need_coin").GetInt32(), "equip_level_to_silver_coin") * expectation));
                if (items > 0) refund.Add(new Prize { Type = (int)ObjectType.item, Attach = 1090001, Count = items });
            }
            int refine = Ceil(i[ItemPropertyDef.intensifyCount], "equip_refine_to_refine_item");
            if (refine > 0) refund.Add(new Prize { Type = (int)ObjectType.item, Attach = 1090002, Count = refine });
            if (silver > 0) refund.Add(new Prize { Type = (int)ObjectType.silverCoin, Count = silver });
            refund.Add(new Prize { Type = (int)ObjectType.item, Attach = i.TypeId, Count = 1 });
            return refund;
        }

        static List<Prize> TalismanRefund(BagItem i)
        {
            List<Prize> refund = new List<Prize>();
            Dictionary<string, string> cfg = Config.Item(i.TypeId);
            string sub = cfg["subType"];
            int level = (int)i[ItemPropertyDef.level], intensify = (int)i[ItemPropertyDef.intensifyLevel], quality = Config.Int(cfg, "quality"), silver = 0;
            if (level > 1)
            {
                JsonElement rows = Config.Json("talisman_upgrade_cost").GetProperty(sub).GetProperty(cfg["rarity"]);
                for (int n = 1; n < level; n++) silver += rows[n - 1].GetProperty("exp").GetInt32() * rows[n - 1].GetProperty("money_rate").GetInt32();
                silver = Ceil(silver + i[ItemPropertyDef.curExp] * rows[level - 1].GetProperty("money_rate").GetInt32(), "talisman_level_to_silver_coin");
                refund.Add(new Prize { Type = (int)ObjectType.item, Attach = sub == "7" ? 3071014 : 3061017, Count = 1 });
            }
            if (intensify > 0)
            {
                JsonElement levels = Config.Json("talisman_intensify_cost").GetProperty(sub)[quality - 1];
                int money = 0, items = 0;
                for (int n = 0; n < intensify; n++)
                {
                    money += levels.GetProperty(n.ToString()).GetProperty("need_money").GetInt32();
                    items += levels.GetProperty(n.ToString()).GetProperty("need_item").GetInt32();
                }
                silver += Ceil(money, "talisman_intensify_to_silver_coin");
                refund.Add(new Prize { Type = (int)ObjectType.item, Attach = quality != 1 ? i.TypeId : sub == "6" ? 1090020 : 1090021, Count = Ceil(items, "talisman_intensify_to_item") });
            }
            if (silver > 0) refund.Add(new Prize { Type = (int)ObjectType.silverCoin, Count = silver });
            refund.Add(new Prize { Type = (int)ObjectType.item, Attach = i.TypeId, Count = 1 });
            return refund;
        }
    }
}
