using System;
using System.IO;
using System.Linq;
using CricketHost;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SeasonTests;

// The squad screen, skill upgrades, renames, the portrait and match orders.
public class SquadTests
{
    static void Play(string name, Action<GameServer, Host> test)
    {
        var (server, host) = Harness.Start(name);
        try { SignUpWithClub(host, "s@x.org"); test(server, host); }
        finally { Harness.Stop(server); Environment.SetEnvironmentVariable("CRICKET_GALLERY_IMAGE", null); }
    }

    /// <summary>
    /// The read happens under server.Lock, the same lock SeasonTests.PlayOut takes when it writes.
    /// </summary>
    static T On<T>(GameServer server, Func<ServerUser, T> read) { lock (server.Lock) return read(server.Users["s@x.org"]); }

    static void Do(Host host, params string[] lines) { foreach (string line in lines) host.Execute(line); }

    static void Wait(Host host, Func<bool> done) => Assert.True(host.RunUntil(done));

    static Session Session => Main.Instance.GetSession();

    static Host Restart()
    {
        Host host = new Host(PlayerPrefs.FilePath);
        host.Boot();
        Wait(host, () => host.CurrentMenu == "LeagueTableScreen");
        return host;
    }

    static SquadScreenHandler Squad(Host host, string command = "OnSquadButton")
    {
        Go(host, command, "SquadScreen");
        SquadScreenHandler squad = host.Menu<SquadScreenHandler>();
        // An empty name means the cricketer data hasn't been shown yet.
        Wait(host, () => squad.CricketerName.text != "");
        return squad;
    }

    // By name, equal names in squad order (as the screen's short-list sort keeps them).
    static Cricketer[] Sorted() => Session.Game.UserClub.Cricketers.OrderBy(c => c.Name).ToArray();

    [Fact]
    public void SquadSortsStepsAndSettlesDraggedCards() => Play("squad", (server, host) =>
    {
        SquadScreenHandler squad = Squad(host);
        // The screen opens on the cricketer whose name sorts first, numbered 1, with the left
        // button disabled.
        Assert.Equal((Sorted()[0].Name, "1", false), (squad.CricketerName.text, squad.CricketerNumber.text, squad.LeftButton.interactable));
        Do(host, "OnRightButton", "OnSkillSelect 0");
        Cricketer shown = Sorted()[1];
        // A level per 20 points (value - 1 each); rank best first, ties by id.
        int Points(Cricketer c) => c.Skills[0].Sum(s => s.Value - 1);
        // Rank counts cricketers ahead of the shown one, meaning more points, or equal points and
        // a lower id. If three are ahead, SkillRank reads "#4". With 45 points, SkillLevel reads
        // "Level: " + (45 / 20 + 1) = "Level: 3".
        int rank = Sorted().Count(c => Points(c) > Points(shown) || Points(c) == Points(shown) && c.Id < shown.Id);
        Assert.Equal(("2", "#" + (rank + 1), "Level: " + (Points(shown) / 20 + 1)), (squad.CricketerNumber.text, squad.SkillRank.text, squad.SkillLevel.text));
        // A drag of 667 up is released with the cards at y 1000, and after half a second they
        // settle at 1050.
        Do(host, "down SkillCards 0 0", "move SkillCards 0 667", "up SkillCards 0 667");
        Assert.Equal(1000, squad.SkillCards.transform.localPosition.y);
        host.Execute("wait 0.5");
        // The cost shown is the cost of the next value of that skill's third entry, and the total
        // is 0 because the player has no ZINGERs.
        Assert.Equal((1050f, GameServer.SkillUpgradeCost[shown.Skills[0][2].Value + 1] + "", "0"),
            (squad.SkillCards.transform.localPosition.y, squad.UpgradeCost.text, squad.CurrentTotal.text));
    });

    [Fact]
    public void UpgradeTakesZingersElseOpensTheShop() => Play("squad-upgrade", (server, host) =>
    {
        SquadScreenHandler squad = Squad(host);
        host.Execute("OnUpgradeButton");
        Assert.True(squad.GearShop.gameObject.activeSelf);
        host.Execute("GearShop.OnBackButton");
        Wait(host, () => !squad.GearShop.gameObject.activeSelf);
        // The ZINGERs are granted directly on the server, and Restart makes the client load the
        // new balance.
        On(server, u => u.Assets["ZINGER"] = 100);
        squad = Squad(host = Restart());
        // The expected remainder is 100 minus the cost of the next value; a cost of 30 would leave
        // 70.
        int value = Sorted()[0].Skills[1][0].Value, left = 100 - GameServer.SkillUpgradeCost[value + 1];
        host.Execute("OnUpgradeButton");
        // The button is disabled while the upgrade request is pending and enabled again when the
        // answer arrives.
        Assert.False(squad.UpgradeButton.interactable);
        Wait(host, () => squad.UpgradeButton.interactable);
        Assert.Equal((value + 1, left + "", left), (Sorted()[0].Skills[1][0].Value, squad.CurrentTotal.text, On(server, u => (int)u.Assets["ZINGER"])));
    });

    [Fact]
    public void RenameNeedsThreeLettersResortsAndHolds() => Play("squad-rename", (server, host) =>
    {
        SquadScreenHandler squad = Squad(host);
        // After OnRightButton the second cricketer is shown, and two letters keep its OK button
        // disabled.
        Do(host, "OnRightButton", "OnNameClick", "set NameInputField ab");
        Assert.False(squad.EditNameOKButton.interactable);
        // "Aaa Zed" sorts first, so the renamed cricketer becomes number 1.
        Do(host, "set NameInputField Aaa Zed", "OnNameBoxOK");
        Assert.Equal(("Aaa Zed", "1"), (squad.CricketerName.text, squad.CricketerNumber.text));
        Wait(host, () => On(server, u => u.Game.UserClub.Cricketers.Any(c => c.Name == "Aaa Zed")));
        squad = Squad(Restart());
        Assert.Equal(("Aaa Zed", "1"), (squad.CricketerName.text, squad.CricketerNumber.text));
    });

    [Fact]
    public void PortraitEditsAcceptResetAndCancel() => Play("squad-portrait", (server, host) =>
    {
        string photo = Path.GetTempFileName();
        // The 2×1 picture is red on the left and blue on the right, so a flip shows up in which
        // pixel is red.
        Texture2D picture = new Texture2D(2, 1);
        picture.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255) });
        File.WriteAllBytes(photo, picture.EncodeToPNG());
        Squad(host);
        Go(host, "OnPortraitClick", "PortraitMenu");
        host.Frame();
        int id = Session.CurrentCricketer.Id;
        Func<bool> kept = () => On(server, u => server.Portraits.ContainsKey((u, id)));
        RawImage card = host.Menu<PortraitMenuHandler>().OffscreenCard.GetComponent<RawImage>();
        RectTransform rect = card.GetComponent<RectTransform>();
        Assert.Equal((Session.GetCricketerTexture(id, 0), new Vector2(256, 384)), (card.texture, rect.sizeDelta));
        // A cancelled pick (no image set) leaves the portrait as it is.
        Assert.Equal(("", Session.GetCricketerTexture(id, 0)), (host.Execute("OnUsePhotoButton"), card.texture));
        Environment.SetEnvironmentVariable("CRICKET_GALLERY_IMAGE", photo);
        // The picture is flipped and rotated, panned with finger 0 to (40, 20), then pinched with
        // finger 1 from 100 to 200 units away from it.
        Do(host, "OnUsePhotoButton", "OnFlipHorizontalButton", "OnRotateCWButton", "down CricketEditImage 0 0", "move CricketEditImage 40 20",
            "down CricketEditImage 140 20 1", "move CricketEditImage 240 20 1", "up CricketEditImage 240 20 1", "up CricketEditImage 40 20");
        // After the flip, red is the second pixel. Clockwise rotation gives z 270. The pinch
        // doubles the 2×1 size to (4, 2), and the pan of (40, 20) moved the card by half of that,
        // to (20, 10).
        Assert.Equal((255, 270f, new Vector3(20, 10, 0), new Vector2(4, 2)),
            (((Texture2D)card.texture).GetPixels32()[1].r, rect.localRotation.eulerAngles.z, rect.localPosition, rect.sizeDelta));
        // The left mouse button (pointer id -1) pans as a finger does.
        Do(host, "down CricketEditImage 0 0 -1", "move CricketEditImage 20 20 -1", "up CricketEditImage 20 20 -1");
        // The mouse drag of (20, 20) also moves the card by half, from (20, 10) to (30, 20).
        Assert.Equal(new Vector3(30, 20, 0), rect.localPosition);
        Squad(host, "OnAcceptButton");
        Wait(host, kept);
        Texture2D sent = new Texture2D(2, 2);
        // The accepted portrait reaches the server as an image of 256 × 256 pixels, whatever size
        // the picked picture had.
        Assert.True(sent.LoadImage(On(server, u => server.Portraits[(u, id)])) && sent.width == 256 && sent.height == 256);
        Go(host, "OnPortraitClick", "PortraitMenu");
        host.Execute("OnResetButton");
        // The reset removes the stored portrait on the server.
        Wait(host, () => !kept());
        Go(host, "OnCancelButton", "SquadScreen");
        // Cancelling the editor after the reset puts the portrait back on the server.
        Wait(host, kept);
    });

    static CricketerCard[] Cards(Host host) => host.Menu<MatchOrdersScreenHandler>().PlayerSelector.CardsObject
        .GetComponentsInChildren<CricketerCard>().OrderByDescending(c => c.transform.localPosition.y).ToArray();

    static CricketerCard[] Orders(Host host)
    {
        Go(host, "OnOrdersButton", "MatchOrdersScreen");
        // The screen is ready once all 15 cards are laid out.
        Wait(host, () => Cards(host).Length == 15);
        return Cards(host);
    }

    [Fact]
    public void OrdersTakeDragsAndSendOnlyChanges() => Play("squad-orders", (server, host) =>
    {
        int sent = 0;
        // Each logged UPDATE_TEAM message is counted, so the test can check how many team updates
        // are sent.
        Action<string> log = l => sent += l.Contains("type=[UPDATE_TEAM]") ? 1 : 0;
        UnityEngine.Debug.Logged += log;
        try
        {
            // Opening the orders and leaving with nothing changed sends no update, as the later
            // count of 0 confirms.
            Orders(host);
            Go(host, "OnBackButton", "LeagueTableScreen");
            Orders(host);
            host.Execute("OnSkillButton 0");
            Cricketer[] cards = Cards(host).Select(c => c.GetCricketer()).ToArray();
            // Pressing skill 0 sorts the cards by that skill value, highest first, with ties
            // broken by id.
            Assert.Equal(cards.OrderByDescending(c => c.SkillValues[0]).ThenBy(c => c.Id), cards);
            int[] b = Session.Game.Batters.Select(c => c.Id).ToArray();
            // Rows are 100 units tall, so y is the middle of the first card not in the batting
            // order; outside = 11 gives y = -1150.
            int outside = Array.FindIndex(cards, c => !b.Contains(c.Id)), y = -100 * outside - 50;
            // A card over row 2 and out again leaves no placeholder shown.
            Do(host, $"down PlayerSelector 0 {y}", $"move PlayerSelector 101 {y}", "move PlayerSelector 50 -250", "move PlayerSelector 50 250", "up PlayerSelector 50 250");
            Assert.False(host.Menu<MatchOrdersScreenHandler>().PlayerSelector.BattingOrder.transform.Find("PlaceHolderNamePlate(Clone)").gameObject.activeSelf);
            // A card onto row 2, plate 3 to row 7, the keeper's icon (row 5) onto bowler 1's plate (row 6), plate 0 to the last row.
            Do(host, $"down PlayerSelector 0 {y}", $"move PlayerSelector 101 {y}", "move PlayerSelector 50 -250", "up PlayerSelector 50 -250",
                "down PlayerSelector.BattingOrder -10 -350", "move PlayerSelector.BattingOrder -10 -750", "up PlayerSelector.BattingOrder -10 -750",
                "down PlayerSelector.BattingOrder 50 -550", "up PlayerSelector.BattingOrder 50 -650",
                "down PlayerSelector.BattingOrder -10 -50", "move PlayerSelector.BattingOrder -10 -1050", "up PlayerSelector.BattingOrder -10 -1050");
            // Drags change only the local order; nothing is sent while the screen stays open.
            Assert.Equal(0, sent);
            Go(host, "OnBackButton", "LeagueTableScreen");
            // Leaving the screen sends the changes in exactly one update.
            Assert.Equal(1, sent);
            Wait(host, () => On(server, u => u.Game.Wicketkeeper.Id == b[7]));
            // The server's GAME_DATA reply: the next visit shows the new order.
            Wait(host, () => Session.Game.Wicketkeeper.Id == b[7]);
            // The expected order is the result of the four drags above, applied to the original
            // batting order b.
            Assert.Equal(new[] { b[1], cards[outside].Id, b[4], b[5], b[6], b[7], b[3], b[8], b[9], b[10], b[0] }, Session.Game.Batters.Select(c => c.Id));
            Assert.Equal(new[] { b[6], b[8], b[9], b[10], b[7] }, Session.Game.Bowlers.Append(Session.Game.Wicketkeeper).Select(c => c.Id));
            CricketerCard last = Orders(host).Last();
            // Clicking a card's portrait opens the squad screen on that cricketer.
            last.OnPortraitClick();
            Wait(host, () => host.Menu<SquadScreenHandler>()?.CricketerName.text == last.GetCricketer().Name);
        }
        finally { UnityEngine.Debug.Logged -= log; }
    });
}
