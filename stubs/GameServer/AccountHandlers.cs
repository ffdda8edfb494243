// The account a role plays under, as QuickRegisterUIHandle, BindAccountUIHandle, ChangePasswordUIHandle, BlindPhone
// and RegisterIdUIHandle ask for it: register or bind a device login to a named account, change its password, bind a
// phone, register a real name.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Account
    {
        // Made by a device (mobile) login: no named account yet; game_account is empty until one is registered or bound.
        public bool Device;
    }

    public partial class Role
    {
        public string RealName = string.Empty;
        public string IdCardNum = string.Empty;
        public long RealRegisterTime;
    }

    public static class AccountHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eRegAccount] = RegisterAccount;
            server.Events[eMsgEventID.eActivateAccount] = ActivateAccount;
            server.Events[eMsgEventID.eChangePassword] = ChangePassword;
            server.Events[eMsgEventID.eBind_phone] = BindPhone;
            server.Events[eMsgEventID.eMsgCommon_RegisterReal] = RegisterReal;
        }

        // The string fields gsInsideGame carries for these screens (GameData keeps them as string properties).
        public static void AddInsideFields(Account a, Dictionary<string, object> inside)
        {
            inside["pf_username"] = a.Name;
            inside["game_account"] = a.Device ? string.Empty : a.Name;
            inside["id_card_num"] = a.Role.IdCardNum;
            inside["real_name"] = a.Role.RealName;
        }

        // {account, password (md5)}: the device login's role moves to the new name; a name in use is refused.
        static void RegisterAccount(Session s, Dictionary<string, object> msg)
        {
            string name = (string)msg["account"];
            eMsgResponseType result;
            lock (s.Server.Players.Lock)
                result = Rename(s, name, (string)msg["password"]) ? eMsgResponseType.success : eMsgResponseType.registerAccountExist;
            Console.WriteLine("game server: register " + name + " result " + (int)result);
            s.SendCommon(eMsgRequestType.eRegisterAccount, result, new Dictionary<string, object> { { "account", name } });
        }

        // {account, password (md5)}: a new name is registered as above; an existing one with its password answers
        // eResponseExist (the device logs in with it from now on); with another password it is refused.
        static void ActivateAccount(Session s, Dictionary<string, object> msg)
        {
            string name = (string)msg["account"];
            string password = (string)msg["password"];
            Players players = s.Server.Players;
            eMsgResponseType result;
            lock (players.Lock)
            {
                Account other;
                if (!players.Accounts.TryGetValue(name, out other))
                    result = Rename(s, name, password) ? eMsgResponseType.success : eMsgResponseType.registerAccountExist;
                else
                    result = other.Password == password ? eMsgResponseType.eResponseExist : eMsgResponseType.activateInvalidPassword;
            }
            Console.WriteLine("game server: bind " + name + " result " + (int)result);
            s.SendCommon(eMsgRequestType.eRequestActivateAccount, result, new Dictionary<string, object> { { "account", name } });
        }

        static bool Rename(Session s, string name, string password)
        {
            Players players = s.Server.Players;
            Account a = s.Account;
            if (players.Accounts.ContainsKey(name))
                return false;
            players.Accounts.Remove(a.Name);
            a.Name = name;
            a.Password = password;
            a.Device = false;
            players.Accounts.Add(name, a);
            return true;
        }

        // {old_pw, new_pw} (md5): only a named account has a password to change.
        static void ChangePassword(Session s, Dictionary<string, object> msg)
        {
            Account a = s.Account;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (a.Device)
                    result = eMsgResponseType.cpwInvalidAccount;
                else if (a.Password != (string)msg["old_pw"])
                    result = eMsgResponseType.cpwWrongOldPassword;
                else
                    a.Password = (string)msg["new_pw"];
            }
            s.SendCommon(eMsgRequestType.eChangePassword, result, new Dictionary<string, object>());
        }

        // {telephone}: kept as the role's telephone property (type 55).
        static void BindPhone(Session s, Dictionary<string, object> msg)
        {
            long phone;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (long.TryParse((string)msg["telephone"], out phone) && phone > 0)
                    s.Account.Role[RolePropertyDef.telephone] = phone;
                else
                    result = eMsgResponseType.illegalParams;
            }
            s.SendCommon(eMsgRequestType.eTelephone, result, new Dictionary<string, object>());
        }

        // {name, identity_card}: an ID number is 15 or 18 characters; the reply's account table is what the role now holds.
        static void RegisterReal(Session s, Dictionary<string, object> msg)
        {
            string name = (string)msg["name"];
            string id = (string)msg["identity_card"];
            Role r = s.Account.Role;
            Dictionary<string, object> account;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (id.Length != 15 && id.Length != 18)
                {
                    result = eMsgResponseType.invalidCardnumber;
                }
                else
                {
                    r.RealName = name;
                    r.IdCardNum = id;
                    r.RealRegisterTime = Players.Now();
                }
                account = new Dictionary<string, object>
                {
                    { "id_card_num", r.IdCardNum }, { "real_name", r.RealName }, { "real_register_time", r.RealRegisterTime },
                    { "telephone", r[RolePropertyDef.telephone] },
                };
            }
            s.SendCommon(eMsgRequestType.eCS_RegisterReal, result, new Dictionary<string, object> { { "account", account } });
        }
    }
}
