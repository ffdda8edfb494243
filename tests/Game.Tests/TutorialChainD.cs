extern alias server;

using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

public partial class TutorialJobTests
{
    // Steps 22 to the end from the state segment C leaves: the level prize's popup leads to the hall's level 6 gift and the
    // check-in's to today's check-in.
    static void SegmentD(string state)
    {
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\n" +
            "wait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\nclick SureButton\nclick Close\nclick daoju\nwait 5\nclick Close_itemlist_btn\nwait 5\n" +
            "show\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 1s\nshow\nlog", null, state);
        System.IO.File.WriteAllText("/tmp/segD_1.txt", output);
        string[] shown = Shown(output);
        Stand.Role role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(26, role[Prop.mainGuideStep]);
    }

    [Fact]
    public void DevSegmentD()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "fighter", "pw1234", "Fighter", 13, 3000, 200);
        Stand.Role role = players.Accounts["fighter"].Role;
        role[Prop.mainGuideStep] = 22;
        role[Prop.extraGuideStep] = 0;
        role[Prop.vipLevel] = 0;
        role[Prop.mainGuidPoint] = 30;
        role[Prop.subGuidPoint] = 2;
        role.Activities.Clear();
        role.Corteges[0][Hero.advanceLevel] = 1;
        int order = 2;
        foreach (int type in new[] { 110013028, 110013001 })
        {
            Stand.Cortege hero = players.NewCortege(type);
            hero[Hero.level] = order - 1;
            hero[Hero.equipOrder] = order++;
            role.Corteges.Add(hero);
        }
        for (int passed = 1011; passed <= 1071; passed += 10)
            role.Tollgates[passed] = new Stand.TollgateState { MapId = 1, FightCount = 1, IsPassed = true };
        role.Maps[1] = new Stand.MapState { StarCount = 7, LowPrize = true, MidPrize = true, HighPrize = true };
        role.Tollgates[2011] = new Stand.TollgateState { MapId = 2, FightCount = 1, IsPassed = true };
        role.Maps[2] = new Stand.MapState { StarCount = 1 };
        role.ItemDebris[3073004] = 2;
        Stand.ItemHandlers.Give(players, role, 2011001, 1)[server::ItemPropertyDef.equipOrder] = 1;
        players.Save(state);
        SegmentD(state);
    }
}
