// The altar, as ResolveAltarUIHandle reads it: heroes out of the lineup resolved into spirit coins (recovery_cortege_config, by the
// hero's rarity), for the spirit shop beside it.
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
        }

        // {type 1, id_list{n: hero id}}: up to four idle heroes (not the role's own, not in the lineup or a cheer slot) go; prize{1: spirit coins}.
        static void Resolve(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            Dictionary<string, object> ids = msg.ContainsKey("id_list") ? msg["id_list"] as Dictionary<string, object> : null;
            List<Cortege> heroes = new List<Cortege>();
            eMsgResponseType result = eMsgResponseType.success;
            long spirit = 0;
            lock (s.Server.Players.Lock)
            {
                JsonElement table = Config.Json("recovery_cortege_config"), gain;
                if (msg["type"] as string != "1" || ids == null || ids.Count == 0 || ids.Count > 4) result = eMsgResponseType.illegalParams;
                else
                    foreach (object id in ids.Values)
                    {
                        Cortege c = r.Corteges.Find(h => h.Id.ToString() == id as string && h[cortegePropertyDef.equipOrder] == 0 && h[cortegePropertyDef.cheerOrder] == 0);
                        if (c == null || heroes.Contains(c)) { result = eMsgResponseType.illegalParams; break; }
                        heroes.Add(c);
                        if (table.TryGetProperty(HeroConfig.Cortege(c.TypeId, cortegePropertyDef.rarity).ToString(), out gain)) spirit += gain.GetInt64();
                    }
                if (result == eMsgResponseType.success)
                {
                    foreach (Cortege c in heroes) r.Corteges.Remove(c);
                    r[RolePropertyDef.spiritCoin] += spirit;
                }
            }
            if (result != eMsgResponseType.success)
            {
                s.SendCommon(eMsgRequestType.resolveAltar, result, new Dictionary<string, object>());
                return;
            }
            HeroHandlers.RemoveCorteges(s, heroes);
            s.SendRoleAttributes(r, RolePropertyDef.spiritCoin);
            s.SendCommon(eMsgRequestType.resolveAltar, result, new Dictionary<string, object>
            {
                { "prize", new Dictionary<string, object> { { "1", ActivityHandlers.PrizeData(new Prize { Type = (int)ObjectType.spiritCoin, Count = spirit }) } } },
            });
        }
    }
}
