extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using ItemProp = server::ItemPropertyDef;

// Jobs 34-41 from the program's start: log in as a returning player whose bag the server state holds, open the
// screens from the main UI, click as a player does; then what the server keeps.
public class ItemJobTests : IDisposable
{
    const string Account = "keeper", Password = "pw1234";
    readonly string state = GameRun.TempPath("state.json");

    public void Dispose()
    {
        File.Delete(state);
    }

    // A returning player at this level holding these items (type id, count pairs).
    Stand.Role Player(int level, params int[] items)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, Account, Password, level: level);
        Stand.Role r = players.Accounts[Account].Role;
        for (int i = 0; i < items.Length; i += 2)
            Stand.ItemHandlers.Give(players, r, items[i], items[i + 1]);
        players.Save(state);
        return r;
    }

    // Sets an item's level (and what follows from it) in the state file.
    void SetLevel(int typeId, int level)
    {
        Stand.Players players = Stand.Players.Load(state);
        Stand.BagItem item = players.Accounts[Account].Role.Bag.Find(i => i.TypeId == typeId);
        item[ItemProp.level] = level;
        Stand.ItemHandlers.Restat(item);
        players.Save(state);
    }

    string Play(string script)
    {
        return GameRun.Run(GameRun.Login(Account, Password) + "wait 4s\n" + script, null, state);
    }

    Stand.Role Saved()
    {
        return Stand.Players.Load(state).Accounts[Account].Role;
    }

    static string[] Shown(string output)
    {
        return output.Split("== shown:");
    }

    static Stand.BagItem Item(Stand.Role r, int typeId)
    {
        return r.Bag.Find(i => i.TypeId == typeId);
    }

    // Job 34: the equipment list shows the bag's equipment by slot; an item's detail shows its level and stats.
    [Fact]
    public void TheEquipmentListOpensAnItemsDetail()
    {
        Player(20, 2011001, 1, 2021001, 1);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nshow\nclick Armet\nwait 5\nclick InfoPic\nwait 5\nshow"));

        Assert.Contains("WeaponPage/EquipSlot(Clone)/Name <dfLabel> \"ITEM_NAME_2011001\"", shown[1]);
        Assert.Contains("WeaponPage/EquipSlot(Clone)/Level <dfLabel> \"Lv1\"", shown[1]);
        Assert.Contains("root_panel/BGNumber <dfLabel> \"2/150\"", shown[1]);
        Assert.Contains("BasicInfo/name <dfLabel> \"ITEM_NAME_2021001\"", shown[2]);
        Assert.Contains("AttrPanel/attr1/base <dfLabel> \"300\"", shown[2]);
        Assert.Contains("AttrPanel/attr2/base <dfLabel> \"50\"", shown[2]);
    }

    // Job 35: an upgrade takes silver and upgrade stones for a level; auto-upgrade goes on while they last; an
    // item at its top level gets the code's own hint and no request.
    [Fact]
    public void UpgradeAndAutoUpgradeTakeSilverAndStones()
    {
        Player(20, 2011001, 1, 2021001, 1, 1090001, 6);
        SetLevel(2021001, 60);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick InfoPic\nwait 5\nclick EquipUpgradePanel/UpgradeBtn\nwait 1s\nshow\n" +
            "click EquipUpgradePanel/AutoUpgradeBtn\nwait 1s\nshow\nclick CloseBtn\nclick Armet\nwait 5\nclick InfoPic\nwait 5\n" +
            "click EquipUpgradePanel/UpgradeBtn\nwait 5\nshow"));

        Assert.Contains("BasicInfo/level <dfLabel> \"2\"", shown[1]);
        Assert.Contains("consume/CurSilver <dfLabel> \"400/49800\"", shown[1]);
        Assert.Contains("AttrPanel/attr0/CurValue <dfLabel> \"110\"", shown[1]);
        Assert.Contains("BasicInfo/level <dfLabel> \"7\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"max_level_reached\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(7, Item(r, 2011001)[ItemProp.level]);
        Assert.Equal(100 + 6 * 10, Item(r, 2011001)[ItemProp.physicalAttackPlus]);
        Assert.Null(Item(r, 1090001));
        Assert.Equal(50000 - 200 * (1 + 2 + 3 + 4 + 5 + 6), r[Prop.silverCoin]);
    }
}
