/*
 * Drives the game end to end through GameTest. Each test writes a PlayerPrefs file, mostly built
 * with Saved, WithHalls and WithPainting, then starts a scene with Random seeded to 1 and sends
 * host commands such as tap, drag, wait, key, pause and resume. It then checks UI text, which
 * objects are active, transforms and saved prefs, with Money read back from the stored money
 * float. A later Start that passes prefs rewrites the same file and replaces the player, so each
 * part of a test begins from the prefs it passes. Most tests end with AssertNoException, which
 * fails on any "Exception:" text in the captured console, the prefix Debug.LogException writes.
 */
using System;
using System.Linq;
using System.Reflection;
using BitBenderGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job, through the game as the host starts it.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Path prefix of the shop cells. Adding an index and a child name reaches one cell, and
    /// TrimEnd('#', '/') cuts "Content/#" back to "Content", whose children are counted.
    /// </summary>
    const string Cells = Shop + "/Scroll/Viewport/Content/#";
    const string PackageCells = Package + "/Scroll/Viewport/Content/#";
    const string CellInfo = Package + "/CellPop/content";

    [Fact]
    public void FirstStartShowsStartingGoldAndTheIntroDialogue()
    {
        // No prefs are passed, so the PlayerPrefs file is the empty temp file and the game starts
        // as on a first install, with no keys.
        Start();
        Do("wait 3");
        // The label uses the k unit that NumbersAndTimesAreFormatted checks.
        Assert.Equal("8k", TextOf(Canvas + "/Top/gold/Text"));
        Assert.True(Active(Canvas + "/Guide/bofu"));
        Assert.Equal("我是你失散多年的大伯父，必加锁…你还记得我吗？", TextOf(Canvas + "/Guide/bofu/content"));
        // Every manager's Init: shop cells, frames with their claim cubes, the door tip, the package, the candidates.
        Assert.Equal(7, Find(Cells.TrimEnd('#', '/')).transform.childCount);
        Assert.Equal(116, Find("IdleScene/Frames").transform.childCount);
        Assert.True(Active("IdleScene/Door/door1/door_unlock"));
        Assert.Equal("0/m", TextOf(Canvas + "/Top/reward/Text"));
        Assert.Equal(5, ImageToPixelManager.Instance.toPixelList.Count);
        // Both buttons stay hidden on a first start. The upgrade button appears once hall 1 opens,
        // and the robot button is seen in tests with halls 0 to 3 unlocked.
        Assert.False(Active(Canvas + "/Down/robot"));
        Assert.False(Active(Canvas + "/Down/upgrade"));
        AssertNoException();
    }

    [Fact]
    public void GameDataComesFromTheSpreadsheet()
    {
        Start(prefs: Saved());
        GameData data = GameData.Instance;
        Assert.Equal(9, data.paintingQuality.Length);
        Assert.Equal(13, data.areaName.Length);
        Assert.Equal(14, data.areaRateRequire.Length);
        // Shop i offers shopSelectCount[i] candidates: one in shop 0 and four in shop 3, as
        // CandidatesAreOneRealAmongStampedFakes counts.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 5, 5 }, data.shopSelectCount);
        // (60 × 2000 + 30 × 5000 + 10 × 12000) / 100
        Assert.Equal(3900f, data.shopPrice[0], 2);
        for (int i = 0; i < 7; i++) Assert.Equal(data.shopName[i], TextOf(Cells + i + "/name"));
        // The label is in thousands, so its k is dropped and the number is scaled back. The range
        // is 3900 ± 10%, widened by 50 for the label's rounding: 3460 to 4340.
        float shown = float.Parse(TextOf(Cells + "0/btn/price").TrimEnd('k'), System.Globalization.CultureInfo.InvariantCulture) * 1000;
        Assert.InRange(shown, 3900 * 0.9f - 50, 3900 * 1.1f + 50);
        AssertNoException();
    }

    [Fact]
    public void IntroDialogueLeadsThroughTheBuyGuide()
    {
        Start();
        var lines = new System.Collections.Generic.List<string>();
        // Five lines are read, each after a 3 s wait and then skipped. Five distinct texts show
        // that each skip moves on to a new line rather than showing one again.
        for (int i = 0; i < 5; i++)
        {
            Do("wait 3");
            lines.Add(TextOf(Canvas + "/Guide/bofu/content"));
            Do("tap " + Canvas + "/Guide/skipBtn");
        }
        Assert.Equal(5, lines.Distinct().Count());
        Assert.False(Active(Canvas + "/Guide/bofu"));
        Assert.True(Active(Canvas + "/Guide/buy1"));
        // 0.6 s after the guide's button is tapped, the shop is open with the buy2 guide over it.
        Do("wait 0.5", "tap " + Canvas + "/Guide/buy1/btn", "wait 0.6");
        Assert.True(Active(Canvas + "/Pop/ShopPop"));
        Assert.True(Active(Canvas + "/Guide/buy2"));
        // Back is tapped while buy2 is up and the shop stays open, so the guide does not let the
        // player leave it.
        Do("tap " + Shop + "/back");
        Assert.True(Active(Canvas + "/Pop/ShopPop"));
        Do("tap " + Cells + "0/btn", "wait 0.6");
        Assert.True(Active(Canvas + "/Guide/buy3"));
        Assert.True(Active(Enter));
        AssertNoException();
    }

    [Fact]
    public void ShopSellsByGalleryAndGold()
    {
        // Saved opens hall 0 alone, so shop 0 sells and shop 1 shows its lock text instead of a
        // button.
        Start(prefs: Saved());
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6");
        Assert.True(Active(Cells + "0/btn"));
        Assert.False(Active(Cells + "1/btn"));
        Assert.Equal("解锁画廊2后开放", TextOf(Cells + "1/lock/content"));
        Do("tap " + Cells + "0/btn", "wait 0.6");
        Assert.Equal("包括<color=#88C35B>普通</color>、<color=#4BB7B2>精良</color>、<color=#3875F1>稀有</color>品质的作品", TextOf(Enter + "/rate"));
        // Counts the star images left active under maxStar; shop 0 shows three.
        Assert.Equal(3, Find(Enter + "/maxStar/star/star").transform.Cast<Transform>().Count(s => s.gameObject.activeSelf));
        // With 8000 gold against a price near 3900, neither the ad button nor its AdButtonShow log
        // line appears.
        Assert.False(Active(Enter + "/adBtn"));
        Assert.DoesNotContain("AdButtonShow", Output);
        Do("tap " + Enter + "/enterBtn", "wait 4");
        // The charge is the shown price, 3900 within 10%, so money ends between 8000 − 4290 = 3710
        // and 8000 − 3510 = 4490.
        Assert.InRange(Money, 8000 - 3900 * 1.1f, 8000 - 3900 * 0.9f);
        Assert.True(Active("PlayScene"));
        // Entering the play scene turns off the idle camera.
        Assert.False(Active("IdleScene/MainCamera"));

        // This second Start rewrites the same prefs file, so only 100 gold is held now.
        Start(prefs: Saved(money: 100));
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6", "tap " + Cells + "0/btn", "wait 0.6", "tap " + Enter + "/enterBtn");
        // The canvas printed after the enter tap must contain the 金钱不足 tip.
        Assert.Contains("金钱不足", Show(Canvas));
        Do("wait 1");
        // Nothing is charged and no round starts when gold is short.
        Assert.Equal(100, Money);
        Assert.False(Active("PlayScene"));
        AssertNoException();
    }

    [Fact]
    public void RewardedAdFillsUpShortGold()
    {
        // 100 gold with halls 0 to 3 open, well short of shop 0's price.
        Start(prefs: WithHalls(Saved(money: 100), 3));
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6", "tap " + Cells + "0/btn", "wait 0.6");
        // Short of gold, the enter button is hidden and the ad button is the way in.
        Assert.False(Active(Enter + "/enterBtn"));
        Do("tap " + Enter + "/adBtn", "wait 0.5");
        // The play scene appears between 0.5 s and 2 s after the ad tap, not at once.
        Assert.False(Active("PlayScene"));
        Do("wait 1.5");
        Assert.True(Active("PlayScene"));
        // The ad tops the gold up to the price and the whole amount is spent, leaving exactly 0.
        Assert.Equal(0, Money);
        // The printed call begins with the 100 gold held when the ad was tapped.
        Assert.Contains("GoldFillClick(100", Output);
        AssertNoException();
    }

    [Fact]
    public void CandidatesAreOneRealAmongStampedFakes()
    {
        // A million gold and halls 0 to 4 unlock shop 3, which by shopSelectCount fills 4 of the 5
        // candidate slots.
        Start(prefs: WithHalls(Saved(money: 1e6f), 4));
        Buy(3);
        ImageToPixel[] shown = Enumerable.Range(0, 5).Select(Candidate).Where(c => c.gameObject.activeSelf).ToArray();
        Assert.Equal(4, shown.Length);
        Assert.Single(shown, c => !c.isFake);
        foreach (ImageToPixel candidate in shown)
        {
            Texture2D texture = candidate.GetComponent<SpriteRenderer>().sprite.texture;
            // A candidate counts as stamped if any pixel in the 64 × 64 square at the texture's
            // origin has red below 0.5. Each fake must be stamped and the real one must not.
            bool stamped = Enumerable.Range(0, 64).Any(x => Enumerable.Range(0, 64).Any(y => texture.GetPixel(x, y).r < 0.5f));
            Assert.Equal(candidate.isFake, stamped);
        }

        // Shop 0's one candidate is real and has its tap collider off. It already sits at
        // scanIndex 2, the value ScanningSplitsDotsAndDrainsTheBattery sees after a Locking tap,
        // so no choice is needed.
        Start(prefs: Saved());
        Buy(0);
        Assert.False(Candidate(0).isFake);
        Assert.False(Find("PlayScene/imageParent/#0/FrameMask/down").GetComponent<Collider>().enabled);
        Assert.Equal(2, BrushController.Instance.scanIndex);
        AssertNoException();
    }

    [Fact]
    public void TappedCandidateEnlargesAndReSelectReturnsIt()
    {
        // Shop 1 offers two candidates, each shown at a third of full size until tapped.
        Start(prefs: WithHalls(Saved(money: 1e6f), 1));
        Buy(1);
        Transform down = Find("PlayScene/imageParent/#0/FrameMask/down").transform;
        Assert.Equal(1 / 3f, down.localScale.x, 3);
        // Re-select while the frame still slides in: it slides out from its shown place, and no scan starts.
        Do("tap PlayScene/imageParent/#0/FrameMask/down", "wait 0.7", "tap " + Brush + "/ReSelect", "wait 2.5");
        // After 2.5 s more, the photo frame rests at x = −7.2 and the brush guide has not
        // appeared.
        Assert.Equal(-7.2f, down.Find("PhotoFrame").localPosition.x, 3);
        Assert.False(Active(Brush + "/guide"));
        // A full 2 s after the tap, the frame is at full size with ReSelect and Locking on offer.
        Do("tap PlayScene/imageParent/#0/FrameMask/down", "wait 2");
        Assert.Equal(1f, down.localScale.x, 3);
        Assert.True(Active(Brush + "/ReSelect"));
        Assert.True(Active(Brush + "/Locking"));
        // Tapping the enlarged frame again keeps it selected and brings the photo frame to the
        // origin.
        Do("tap PlayScene/imageParent/#0/FrameMask/down", "wait 2");
        Assert.Equal(Vector3.zero, down.Find("PhotoFrame").localPosition);
        Assert.True(Active(Brush + "/ReSelect"));
        // ReSelect shrinks it back to a third, hides itself and turns the tap collider on again
        // for a new choice.
        Do("tap " + Brush + "/ReSelect", "wait 2.5");
        Assert.Equal(1 / 3f, down.localScale.x, 3);
        Assert.False(Active(Brush + "/ReSelect"));
        Assert.True(down.GetComponent<Collider>().enabled);
        AssertNoException();
    }

    [Fact]
    public void ScanningSplitsDotsAndDrainsTheBattery()
    {
        Start(prefs: WithHalls(Saved(money: 1e6f), 1));
        Buy(1);
        // Candidate 1 is chosen and scanned at once with one drag across the picture, with no
        // Locking tap first.
        Do("tap PlayScene/imageParent/#1/FrameMask/down", "wait 2");
        Do("drag 40 600 707 600");
        Image battery = Find(Brush + "/dianliang/fill").GetComponent<Image>();
        // One drag already fills some progress and drains part of the battery, leaving it between
        // 1% and 99%.
        Assert.True(Find(Brush + "/progress/fill").GetComponent<Image>().fillAmount > 0);
        Assert.InRange(battery.fillAmount, 0.01f, 0.99f);
        // At most eight more round trips, stopping as soon as the empty-battery tip appears.
        for (int i = 0; i < 8 && !Active(Brush + "/dianliang/tip"); i++) Sweep(1);
        Assert.True(Active(Brush + "/dianliang/tip"));
        // With the battery empty, the first scan's collider is off and the remaining charge reads
        // 0%.
        Assert.False(BrushController.Instance.scan1Collider.enabled);
        Assert.Equal("剩余电量0%", TextOf(Brush + "/dianliang/remain"));
        // Locking moves on to the second scan, whose collider is on.
        Do("tap " + Brush + "/Locking", "wait 1.5");
        Assert.Equal(2, BrushController.Instance.scanIndex);
        Assert.True(BrushController.Instance.scan2Collider.enabled);
        AssertNoException();
    }

    [Fact]
    public void SettlementClaimsOrSellsTheRevealedPainting()
    {
        var prefs = Saved();
        // putGuide 0 leaves the put guide still to come after this round.
        prefs["putGuide"] = 0;
        Start(prefs: prefs);
        // Shop 0's lone candidate needs no tap, so the round is the purchase, six sweeps and 3 s
        // for the settlement.
        PlayRound();
        Assert.True(Active(Brush + "/SettlePop"));
        Assert.Equal(1, PlayerPrefs.GetInt("curPassCount", 0));
        // Here the sale is refused with the 暂时无法出售 tip, and the settlement stays open for the
        // claim.
        Do("tap " + Brush + "/SettlePop/content/sale");
        Assert.Contains("暂时无法出售", Show(Canvas));
        Do("tap " + Brush + "/SettlePop/content/claim", "wait 2");
        Assert.False(Active("PlayScene"));
        // The claim puts the painting into package slot 0, the package's only cell.
        Assert.Equal(1, Find(PackageCells.TrimEnd('#', '/')).transform.childCount);
        Assert.Equal(Candidate(0).paintingIndex, PlayerPrefs.GetInt("packageState_0", -1));

        // A fake: no claim; the sale pays the fake tier's price.
        Start(prefs: WithHalls(Saved(money: 1e6f), 1));
        Buy(1);
        // Exactly one of the two is real, so this picks the other.
        int fake = Candidate(0).isFake ? 0 : 1;
        Do("tap PlayScene/imageParent/#" + fake + "/FrameMask/down", "wait 2", "tap " + Brush + "/Locking", "wait 1.5");
        Sweep(6);
        Do("wait 3");
        // A fake's settlement has no claim button and is rated 赝品.
        Assert.False(Active(Brush + "/SettlePop/content/claim"));
        Assert.Equal("赝品", TextOf(Brush + "/SettlePop/content/rate"));
        float before = Money;
        Do("tap " + Brush + "/SettlePop/content/sale", "wait 2");
        // Exact equality: the sale adds paintingPrice[0] with no spread.
        Assert.Equal(before + GameData.Instance.paintingPrice[0], Money);
        AssertNoException();
    }

    [Fact]
    public void PackageHangsTakesDownAndSells()
    {
        // Slot 0 holds painting 5 and slot 1 holds painting 85. Neither is hung, and frame 0 is
        // empty.
        Start(prefs: WithPainting(WithPainting(Saved(), 0, 5), 1, 85));
        Do("tap IdleScene/Frames/#0/painting", "wait 1");
        Assert.True(Active(Package));
        // Hanging painting 85 in frame 0 is refused with a tip and the frame stays empty. The −2
        // default tells a missing key apart from −1.
        Do("tap " + PackageCells + "1/infoMask", "wait 0.6", "tap " + CellInfo + "/cancelBtn");
        Assert.Contains("请放置稀有及以下品质的画作", Show(Canvas));
        Assert.Equal(-1, PlayerPrefs.GetInt("frameState_0", -2));
        // Back out and hang slot 0's painting 5 instead: frame 0 now holds 5 and the cell shows
        // its displaying mark.
        Do("tap " + CellInfo + "/backBtn", "tap " + PackageCells + "0/infoMask", "wait 0.6", "tap " + CellInfo + "/cancelBtn");
        Assert.Equal(5, PlayerPrefs.GetInt("frameState_0", -2));
        Assert.True(Active(PackageCells + "0/displaying"));
        // Selling a painting that hangs nowhere leaves frame 0's painting hung.
        Do("tap " + PackageCells + "1/infoMask", "wait 0.6", "tap " + CellInfo + "/saleBtn", "wait 0.1");
        Assert.Equal(5, PlayerPrefs.GetInt("frameState_0", -2));
        // Painting 85 sells for paintingPrice[8].
        Assert.Equal(8000 + GameData.Instance.paintingPrice[8], Money);
        // The cancel under curPainting takes painting 5 down, so frame 0 is empty and the cell
        // drops its mark.
        Do("tap " + Package + "/curPainting/cancelBtn");
        Assert.Equal(-1, PlayerPrefs.GetInt("frameState_0", -2));
        Assert.False(Active(PackageCells + "0/displaying"));
        // Selling slot 0 adds paintingPrice[1], sets the slot to −1 and removes the last cell.
        Do("tap " + PackageCells + "0/infoMask", "wait 0.6", "tap " + CellInfo + "/saleBtn", "wait 0.1");
        Assert.Equal(8000 + GameData.Instance.paintingPrice[8] + GameData.Instance.paintingPrice[1], Money);
        Assert.Equal(-1, PlayerPrefs.GetInt("packageState_0", 0));
        Assert.Equal(0, Find(PackageCells.TrimEnd('#', '/')).transform.childCount);
        AssertNoException();
    }

    [Fact]
    public void TopBarFollowsWhatHangs()
    {
        // Painting 30 hung in frame 0 is the only income: 360 a minute and 1.5 stars.
        Start(prefs: WithPainting(Saved(), 0, 30, 0));
        Assert.Equal("360/m", TextOf(Canvas + "/Top/reward/Text"));
        Assert.Equal("1.5", TextOf(Canvas + "/Top/star/Text"));
        // Taking it down through the package drops both figures to 0.
        Do("tap IdleScene/Frames/#0/painting", "wait 1", "tap " + Package + "/curPainting/cancelBtn");
        Assert.Equal("0/m", TextOf(Canvas + "/Top/reward/Text"));
        Assert.Equal("0", TextOf(Canvas + "/Top/star/Text"));
        AssertNoException();
    }

    [Fact]
    public void VisitorsPileCoinsThatATapOnTheClaimCubePays()
    {
        Start(prefs: WithPainting(Saved(), 0, 5, 0));
        // Waits in 10 s steps, up to 120 s, until coins pile up on frame 0's claim.
        for (int i = 0; i < 12 && PlayerPrefs.GetFloat("ClaimReward_0", 0) <= 0; i++) Do("wait 10");
        float pile = PlayerPrefs.GetFloat("ClaimReward_0", 0);
        Assert.True(pile > 1);
        // Restart quits and starts again on the same file, so the pile must survive the quit.
        Restart();
        Assert.Equal(pile, PlayerPrefs.GetFloat("ClaimReward_0", 0));
        float before = Money;
        // Tapping child 58 of Frames claims the pile. The gold label shows a + tip, money rises by
        // at least the pile, and the saved pile drops to 0.
        Do("tap IdleScene/Frames/#58");
        Assert.Contains("+", Show(Canvas + "/Top/gold"));
        Assert.True(Money >= before + pile);
        Assert.Equal(0, PlayerPrefs.GetFloat("ClaimReward_0", -1));
        // The claim tap does not open the package the way a tap on a frame's painting does.
        Assert.False(Active(Package));
        AssertNoException();
    }

    [Fact]
    public void CustomersArriveWalkTheHallsAndLeave()
    {
        Start(prefs: Saved());
        Transform parent = Find("IdleScene/customerParent").transform;
        // Three customers are present at start, and a fourth arrives within 4.1 s.
        Assert.Equal(3, parent.childCount);
        Transform first = parent.GetChild(0);
        Vector3 start = first.position;
        Do("wait 4.1");
        Assert.Equal(4, parent.childCount);
        Assert.NotEqual(start, first.position);
        // Waits up to 200 s, in 10 s steps, for the first customer to leave; the removed customer
        // is expected to compare equal to null.
        for (int i = 0; i < 20 && first != null; i++) Do("wait 10");
        Assert.True(first == null);
        AssertNoException();
    }

    [Fact]
    public void CarsDriveAlongTheirPaths()
    {
        Start(prefs: Saved());
        Transform car = Find("IdleScene/Cars/car0").transform;
        Transform path = Find("IdleScene/CarPath/path0").transform;
        Assert.Equal(path.GetChild(0).position, car.position);
        Do("wait 2");
        // In 2 s the car moves 40 along x with z unchanged, which is 20 units a second.
        Assert.Equal(path.GetChild(0).position.x + 40, car.position.x, 0);
        Assert.Equal(path.GetChild(0).position.z, car.position.z, 3);
        // After 35 s in all it is only 120 along, so x does not keep rising at 20 a second.
        Do("wait 33");
        Assert.Equal(path.GetChild(0).position.x + 120, car.position.x, 0);
        AssertNoException();
    }

    [Fact]
    public void DoorsOpenTheNextHallWithEnoughStars()
    {
        Start(prefs: WithPainting(Saved(), 0, 30, 0));
        // With one painting of 1.5 stars hung, door1 asks for 3 and its fill bar sits at x = −2.5.
        Assert.Equal("3", Find("IdleScene/Door/door1/door_unlock/bg/price").GetComponent<TextMesh>().text);
        Assert.Equal(-2.5f, Find("IdleScene/Door/door1/door_unlock/bg/fillBg/fill").transform.localPosition.x, 3);
        Do("tap IdleScene/Door/door1", "wait 0.6", "tap " + Canvas + "/Pop/DoorUnlockPop/content/unlockBtn");
        Assert.Contains("画作总星级未达要求", Show(Canvas));
        // door3 is refused until hall 2 is unlocked.
        Do("tap " + Canvas + "/Pop/DoorUnlockPop/content/backBtn", "tap IdleScene/Door/door3");
        Assert.Contains("需要先解锁画廊2", Show(Canvas));

        // A second painting, 31 in frame 1, brings the total up to the requirement.
        Start(prefs: WithPainting(WithPainting(Saved(), 0, 30, 0), 1, 31, 1));
        Do("tap IdleScene/Door/door1", "wait 0.6", "tap " + Canvas + "/Pop/DoorUnlockPop/content/unlockBtn");
        Assert.Contains("街边画摊已解锁", Show(Canvas));
        // 1.5 s after the unlock, hall 1 is open. Frame 3, the one after the three frames Saved
        // sets for hall 0, is stored empty; door2's lock shows, and robot1 and the upgrade button
        // appear.
        Do("wait 1.5");
        Assert.Equal(1, PlayerPrefs.GetInt("maxAreaIndex", 0));
        Assert.Equal(-1, PlayerPrefs.GetInt("frameState_3", -2));
        Assert.False(Active("IdleScene/Door/door1"));
        Assert.True(Active("IdleScene/Door/door2/door_unlock"));
        Assert.True(Active("IdleScene/Robot/robot1"));
        Assert.True(Active(Canvas + "/Down/upgrade"));
        // Opening hall 1 also opens shop 1.
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6");
        Assert.True(Active(Cells + "1/btn"));
        AssertNoException();
    }

    [Fact]
    public void RobotPatrolCollectsCoinsForItsSession()
    {
        // Halls 0 to 3 bring the robot button, and 50 coins wait on frame 0's claim.
        var prefs = WithHalls(Saved(), 3);
        prefs["ClaimReward_0"] = 50f;
        Start(prefs: prefs);
        Assert.True(Active(Canvas + "/Down/robot"));
        Do("tap " + Canvas + "/Down/robot/btn", "wait 0.6", "tap " + Canvas + "/Pop/RobotPop/bg/openBtn", "wait 1.1");
        Assert.False(Active(Canvas + "/Pop/RobotPop"));
        Assert.True(Active(Canvas + "/Down/robot/fill"));
        // 10 s of patrol after the session starts collect the 50 coins, so 8000 becomes 8050.
        Do("wait 10");
        Assert.Equal(8050, Money);
        // A tap while the session runs shows the 自动拾取已启动 tip.
        Do("tap " + Canvas + "/Down/robot/btn");
        Assert.Contains("自动拾取已启动", Show(Canvas));
        // 1.1 + 10 + 295 s passes the 300 s session that RobotSessionResumesLessTheOfflineTime
        // divides by, so the fill bar is gone.
        Do("wait 295");
        Assert.False(Active(Canvas + "/Down/robot/fill"));
        Transform robot = Find("IdleScene/Robot/robot3/robot").transform;
        // 14 s later and 14 s after that, robot3's robot is at its initPos, so it has returned and
        // stays there.
        Do("wait 14");
        Assert.Equal(Find("IdleScene/Robot/robot3/initPos").transform.position, robot.position);
        Do("wait 14");
        Assert.Equal(Find("IdleScene/Robot/robot3/initPos").transform.position, robot.position);

        // With no ad ready, the open button shows the 广告未加载好 tip.
        TTADManager.Instance.couldShow = false;
        Do("tap " + Canvas + "/Down/robot/btn", "wait 0.6", "tap " + Canvas + "/Pop/RobotPop/bg/openBtn");
        Assert.Contains("广告未加载好", Show(Canvas));
        AssertNoException();
    }

    [Fact]
    public void RobotSessionResumesLessTheOfflineTime()
    {
        var prefs = WithHalls(Saved(), 3);
        // 200 s of session left and 150 s offline leave 50, so the fill is 50/300, a little less
        // because real time passes during start.
        prefs["robotTime"] = 200f;
        prefs["offlineTime"] = DateTime.Now.AddSeconds(-150).ToBinary().ToString();
        Start(prefs: prefs);
        Assert.InRange(Find(Canvas + "/Down/robot/fill").GetComponent<Image>().fillAmount, 48 / 300f, 50 / 300f);

        // 250 s offline outlasts the 200 s left, so the session ends and robotTime is saved as 0.
        prefs["offlineTime"] = DateTime.Now.AddSeconds(-250).ToBinary().ToString();
        Start(prefs: prefs);
        Assert.False(Active(Canvas + "/Down/robot/fill"));
        Assert.Equal(0, PlayerPrefs.GetFloat("robotTime", -1));
        AssertNoException();
    }

    [Fact]
    public void OfflineRewardIsCappedAtAnHourAndPaidByItsButton()
    {
        var prefs = WithPainting(Saved(), 0, 30, 0);
        prefs["offlineTime"] = DateTime.Now.AddHours(-2).ToBinary().ToString();
        Start(prefs: prefs);
        // 360 a minute over 50, for the 60-minute cap.
        Assert.Equal("432", TextOf(Canvas + "/Pop/OfflinePop/bg/reward"));
        Do("tap " + Canvas + "/Pop/OfflinePop/bg/claimBtn");
        // The claim pays exactly the 432 shown.
        Assert.Equal(8000 + 432, Money, 2);
        Assert.False(Active(Canvas + "/Pop/OfflinePop"));

        // Pausing and then resuming with offlineTime set 10 minutes back shows a new offline
        // reward: 360 / 50 × 10 = 72.
        Do("pause");
        PlayerPrefs.SetString("offlineTime", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
        Do("resume", "wait 0.1");
        Assert.Equal("72", TextOf(Canvas + "/Pop/OfflinePop/bg/reward"));
        AssertNoException();
    }

    [Fact]
    public void NewDayFromTheTimeServerResetsTheDailyCounts()
    {
        var prefs = Saved();
        // Yesterday's day of year, so the game sees a new day once the time server answers.
        prefs["DayOfYear"] = DateTime.Now.AddDays(-1).DayOfYear;
        prefs["CurPlayDay"] = 3;
        prefs["curPassCount"] = 5;
        prefs["offlineTime"] = DateTime.Now.AddSeconds(-100).ToBinary().ToString();
        Start(prefs: prefs);
        // Offline time comes from the saved binary DateTime: 100 s plus the time start took.
        Assert.InRange(TimeManager.Instance.GetOfflineSeconds(), 100, 102);
        // The reply takes real time, not game time, and a failed request is retried 5 s later.
        Action awaitNewDay = () =>
        {
            // Game waits of 0.1 s with 10 ms sleeps between them, for at most 10 real seconds,
            // until NewDay is set.
            for (DateTime until = DateTime.Now.AddSeconds(10); PlayerPrefs.GetInt("NewDay", 0) == 0 && DateTime.Now < until; System.Threading.Thread.Sleep(10)) Do("wait 0.1");
        };
        awaitNewDay();
        Assert.Equal(1, PlayerPrefs.GetInt("NewDay", 0));
        // The new day clears curPassCount and moves CurPlayDay from 3 to 4.
        Assert.Equal(0, PlayerPrefs.GetInt("curPassCount", -1));
        Assert.Equal(4, PlayerPrefs.GetInt("CurPlayDay", 0));
        Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("DayOfYear", 0));

        // A reply that comes after the play time has counted for a while starts it again from 0.
        Do("wait 5");
        // Marks the day as yesterday again and restarts the check by coroutine name to get a
        // second reply.
        PlayerPrefs.SetInt("NewDay", 0);
        PlayerPrefs.SetInt("DayOfYear", DateTime.Now.AddDays(-1).DayOfYear);
        TimeManager.Instance.StartCoroutine("CheckNewDay");
        awaitNewDay();
        Do("wait 2");
        // 2 s after the reply, the play time is between 1 and 3 s, not the 5 s or more counted
        // before it.
        Assert.InRange(PlayerPrefs.GetFloat("CurPlayTime", -1), 1, 3);
        AssertNoException();
    }

    [Fact]
    public void BatteryUpgradeRaisesTheNextRoundsBattery()
    {
        // 40000 gold pays for one 20000 upgrade and is then short for the next.
        Start(prefs: WithHalls(Saved(money: 40000), 1));
        Do("tap " + Canvas + "/Down/upgrade/btn", "wait 0.6");
        Assert.Equal("Lv.0", TextOf(Canvas + "/Pop/UpgradePop/bg/level"));
        Assert.Equal("20.0k", TextOf(Canvas + "/Pop/UpgradePop/bg/price"));
        Do("tap " + Canvas + "/Pop/UpgradePop/bg/upgradeBtn");
        Assert.Equal(20000, Money);
        Assert.Equal("Lv.1", TextOf(Canvas + "/Pop/UpgradePop/bg/level"));
        Do("tap " + Canvas + "/Pop/UpgradePop/bg/upgradeBtn");
        Assert.Contains("金钱不足", Show(Canvas));
        // The failed second upgrade leaves level 1 saved.
        Assert.Equal(1, PlayerPrefs.GetInt("upgradeLevel", 0));
        Do("tap " + Canvas + "/Pop/UpgradePop/bg/backBtn");

        Buy(1);
        Do("tap PlayScene/imageParent/#0/FrameMask/down", "wait 2", "drag 40 600 707 600");
        // Reads the private split count by reflection.
        int splits = (int)typeof(BrushController).GetField("curSplitCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BrushController.Instance);
        Assert.True(splits > 0);
        // The battery shows what is left of 3300 after the splits one drag made.
        Assert.Equal((3300 - splits) / 3300f, Find(Brush + "/dianliang/fill").GetComponent<Image>().fillAmount, 4);

        var top = WithHalls(Saved(money: 1e6f), 1);
        // At level 5 the upgrade is refused as max level, no gold is taken, and the addition is
        // 0.5.
        top["upgradeLevel"] = 5;
        Start(prefs: top);
        Do("tap " + Canvas + "/Down/upgrade/btn", "wait 0.6", "tap " + Canvas + "/Pop/UpgradePop/bg/upgradeBtn");
        Assert.Contains("已满级", Show(Canvas));
        Assert.Equal(1e6f, Money);
        Assert.Equal(0.5f, UpgradeManager.Instance.GetAddition(), 4);
        AssertNoException();
    }

    [Fact]
    public void PutGuideAndBuyEndFollowTheFirstRound()
    {
        var prefs = Saved();
        prefs["putGuide"] = 0;
        Start(prefs: prefs);
        PlayRound();
        // The claim after the first round starts the put guide.
        Do("tap " + Brush + "/SettlePop/content/claim", "wait 2");
        Assert.True(Active(Canvas + "/Guide/put1"));
        // A tap on frame 1 is ignored during put1; frame 0 opens the package.
        Do("tap IdleScene/Frames/#1/painting");
        Assert.False(Active(Package));
        Do("tap IdleScene/Frames/#0/painting", "wait 1.5");
        Assert.True(Active(Canvas + "/Guide/put2"));
        // Back is ignored while put2 is up.
        Do("tap " + Package + "/backBtn");
        Assert.True(Active(Package));
        Do("tap " + PackageCells + "0/infoMask", "wait 0.6");
        Assert.True(Active(Canvas + "/Guide/put3"));
        Do("tap " + CellInfo + "/cancelBtn");
        Assert.True(Active(Canvas + "/Guide/put4"));
        // Leaving the package after put4 brings up buyEnd, which the purchase button clears.
        Do("tap " + Package + "/backBtn", "wait 0.6");
        Assert.True(Active(Canvas + "/Guide/buyEnd"));
        Do("tap " + Canvas + "/Down/purchase/btn");
        Assert.False(Active(Canvas + "/Guide/buyEnd"));
        AssertNoException();
    }

    [Fact]
    public void ForcedFirstPurchaseAndThePlaySceneDialogues()
    {
        var prefs = WithHalls(Saved(money: 1e6f), 2);
        // With FinishGameCount 1, choosing shop 1 brings up the xieshen dialogue within 7 s.
        prefs["FinishGameCount"] = 1;
        Start(prefs: prefs);
        Do("tap " + Canvas + "/Down/purchase/btn", "wait 0.6", "tap " + Cells + "1/btn", "wait 7");
        Assert.True(Active(Canvas + "/Guide/xieshen"));
        // Its cancel is refused with a tip. Buy goes on to a round whose first candidate is
        // painting 0 and real.
        Do("tap " + Canvas + "/Guide/xieshen/cancel");
        Assert.Contains("因剧情需要", Show(Canvas));
        Do("tap " + Canvas + "/Guide/xieshen/buy", "wait 4");
        Assert.True(Active("PlayScene"));
        Assert.Equal(0, Candidate(0).paintingIndex);
        Assert.False(Candidate(0).isFake);

        // Without FinishGameCount, a shop 1 round opens with the bofu dialogue in the play scene,
        // and a skip moves it to the next line.
        Start(prefs: WithHalls(Saved(money: 1e6f), 2));
        Buy(1);
        Do("wait 3");
        Assert.True(Active(Brush + "/Guide/bofu"));
        Assert.Equal("小侄，又见面了，看来你把画廊打理得还不错", TextOf(Brush + "/Guide/bofu/content"));
        Do("tap " + Brush + "/Guide/skipBtn", "wait 5");
        Assert.Equal("不过，在买卖画作的圈子里，充满了各种各样的赝品，选购时一定要仔细挑选", TextOf(Brush + "/Guide/bofu/content"));

        prefs = WithHalls(Saved(money: 1e6f), 2);
        // bofu2Guide 1 gives shop 2's round a different bofu line.
        prefs["bofu2Guide"] = 1;
        Start(prefs: prefs);
        Buy(2);
        Do("wait 2");
        Assert.Equal("对了，越高级的购画渠道，赝品也会越多，一定要小心辨别", TextOf(Brush + "/Guide/bofu/content"));
        AssertNoException();
    }

    [Fact]
    public void TipsRiseAndVanish()
    {
        Start(prefs: Saved());
        // Three text tips on the canvas and one income tip at (1, 2, 3), each given 0.5 s.
        TipPop.GenerateTip("short", 0.5f);
        TipPop.GenerateTip("long", 0.5f, true);
        TipPop.GenerateTip("offset", 0.5f, 40f);
        TipPop.GenerateIncomeTip("+5", 0.5f, new Vector3(1, 2, 3));
        Transform canvas = Find(Canvas).transform;
        Transform[] tips = canvas.Cast<Transform>().Where(t => t.name.StartsWith("tip")).ToArray();
        Assert.Equal(new[] { "short", "long", "offset" }, tips.Select(t => t.GetComponent<Text>().text));
        // The third tip starts 40 up.
        Assert.Equal(40, tips[2].localPosition.y, 3);
        Do("wait 0.25");
        // 0.25 s in, the tips have risen.
        Assert.True(tips[0].localPosition.y > 0);
        Assert.True(Find("incomeTip(Clone)").transform.position.y > 2);
        // After 0.55 s in all, past the 0.5 s given, every tip is gone.
        Do("wait 0.3");
        Assert.All(tips, t => Assert.True(t == null));
        Assert.Null(Find("incomeTip(Clone)"));
        AssertNoException();
    }

    [Fact]
    public void MusicFollowsTheWorldAndEffectsTheSetting()
    {
        var prefs = WithHalls(Saved(money: 1e6f), 1);
        // worldIndex 4 picks the looping bgm4 at volume 0.4.
        prefs["worldIndex"] = 4;
        Start(prefs: prefs);
        AudioSource music = Find("Manager").transform.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).Single(a => a.loop);
        Assert.Equal("bgm4", music.clip.name);
        Assert.Equal(0.4f, music.volume);
        Assert.True(music.isPlaying && !music.mute);
        Do("tap " + Canvas + "/Down/upgrade/btn", "wait 0.6", "tap " + Canvas + "/Pop/UpgradePop/bg/upgradeBtn");
        // An upgrade adds a Manager child playing the upgrade clip.
        Assert.Contains(Find("Manager").transform.Cast<Transform>(), t => t.GetComponent<AudioSource>().clip?.name == "upgrade");

        // With music 0, the first Manager child is muted and an upgrade adds no effect source.
        prefs["music"] = 0;
        Start(prefs: prefs);
        Transform manager = Find("Manager").transform;
        Assert.True(manager.GetChild(0).GetComponent<AudioSource>().mute);
        Do("tap " + Canvas + "/Down/upgrade/btn", "wait 0.6", "tap " + Canvas + "/Pop/UpgradePop/bg/upgradeBtn");
        Assert.Equal(1, manager.childCount);
        AssertNoException();
    }

    [Fact]
    public void ButtonTapsReachTheVibrationDevice()
    {
        Start(prefs: Saved());
        // The vibration manager counts calls; one button tap adds one MediumImpact.
        int before = MoreMountains.NiceVibrations.MMVibrationManager.count;
        Do("tap " + Canvas + "/Down/purchase/btn");
        Assert.Equal(before + 1, MoreMountains.NiceVibrations.MMVibrationManager.count);
        Assert.Equal(MoreMountains.NiceVibrations.HapticTypes.MediumImpact, MoreMountains.NiceVibrations.MMVibrationManager.lastType);
    }

    [Fact]
    public void NumbersAndTimesAreFormatted()
    {
        // 0.5 shows as 0, 12345 keeps one decimal as 12.3k, 123456 keeps none as 123k, and
        // 1234567890 becomes 1.2B.
        Assert.Equal("0", Conversion.StringUnit(0.5));
        Assert.Equal("999", Conversion.StringUnit(999));
        Assert.Equal("12.3k", Conversion.StringUnit(12345));
        Assert.Equal("123k", Conversion.StringUnit(123456));
        Assert.Equal("1.2B", Conversion.StringUnit(1234567890));
        // StringUnitSix groups thousands with commas, shows 12345678 as 12,345K and gives 0 for
        // negatives.
        Assert.Equal("1,234", Conversion.StringUnitSix(1234));
        Assert.Equal("12,345K", Conversion.StringUnitSix(12345678));
        Assert.Equal("0", Conversion.StringUnitSix(-5));
        Start(prefs: Saved());
        // 3725 s is 1 h 2 min 5 s; the second argument is how many fields are printed.
        Assert.Equal("01:02:05", TimeManager.Instance.FormatTime(3725, 3));
        Assert.Equal("01:05", TimeManager.Instance.FormatTime(65, 2));
        Assert.Equal("05", TimeManager.Instance.FormatTime(5, 1));
    }

    [Fact]
    public void LongScreensMoveTheBarsAndWidenTheView()
    {
        // At 1080 × 2400 (aspect 2.22) both bars move 72 down and the field of view is 70. At 1080
        // × 2200 (2.04) they move 22 and the view is 65, and the default 750 × 1334 keeps the top
        // bar at 600.
        Start(prefs: Saved(), screen: "1080x2400");
        Assert.Equal(600 - 72, Find(Canvas + "/Top").transform.localPosition.y, 3);
        Assert.Equal(-600 - 72, Find(Canvas + "/Down").transform.localPosition.y, 3);
        Assert.Equal(70, Find("IdleScene/MainCamera").GetComponent<Camera>().fieldOfView);
        Start(prefs: Saved(), screen: "1080x2200");
        Assert.Equal(600 - 22, Find(Canvas + "/Top").transform.localPosition.y, 3);
        Assert.Equal(65, Find("IdleScene/MainCamera").GetComponent<Camera>().fieldOfView);
        Start(prefs: Saved());
        Assert.Equal(600, Find(Canvas + "/Top").transform.localPosition.y, 3);
        AssertNoException();
    }

    [Fact]
    public void DebugKeysGrantGoldAndAPainting()
    {
        Start(prefs: Saved());
        // Key M adds 100,000,000 gold; key Q puts painting 40 into package slot 0.
        Do("key M");
        Assert.Equal(8000 + 100000000, Money);
        Do("key Q");
        Assert.Equal(40, PlayerPrefs.GetInt("packageState_0", -1));
        Assert.Equal(1, Find(PackageCells.TrimEnd('#', '/')).transform.childCount);
        AssertNoException();
    }

    [Fact]
    public void OpenPopupsLockTheCameraAndUiTapsStayOffTheScene()
    {
        Start(prefs: Saved());
        GameObject camera = Find("IdleScene/MainCamera");
        // An open popup turns both camera controllers off, and closing the shop turns them back
        // on.
        Do("tap " + Canvas + "/Down/purchase/btn");
        Assert.False(camera.GetComponent<TouchInputController>().enabled);
        Assert.False(camera.GetComponent<MobileTouchCamera>().enabled);
        Do("tap " + Shop + "/back");
        Assert.True(camera.GetComponent<TouchInputController>().enabled);
        Assert.True(camera.GetComponent<MobileTouchCamera>().enabled);

        // With a UI object under the tap, the frame tap hits the UI and the package stays shut.
        // The next tap opens it, so the target does not outlast the first tap.
        UnityEngine.EventSystems.EventSystem.tapTarget = Find(Canvas + "/Top/gold/gold");
        Do("tap IdleScene/Frames/#0/painting", "wait 1");
        Assert.False(Active(Package));
        Do("tap IdleScene/Frames/#0/painting", "wait 1");
        Assert.True(Active(Package));
        AssertNoException();
    }

    [Fact]
    public void TestScenesShowTheRatingPopupAndSwitchScenes()
    {
        Start("TestScene");
        // A zero-length drag at (50, 1234) in TestScene prints the rating popup line.
        Do("drag 50 1234 50 1234");
        Assert.Contains("Rating popup for app YOUR_APP_ID", Output);
        Start("Test2");
        // Test2 switches to the Test scene between 1.9 and 2.1 s.
        Do("wait 1.9");
        Assert.NotNull(Find("Test2"));
        Do("wait 0.2");
        Assert.Null(Find("Test2"));
        Assert.NotNull(Find("Test"));
        AssertNoException();
    }

    [Fact]
    public void XiliangAddsItsPaintingsAndShowsOnePanelAtATime()
    {
        Start("Xiliang", Saved());
        // 1.1 s after start the scene has added its paintings: 80 cells, with slot 129 holding
        // painting 79.
        Do("wait 1.1");
        Assert.Equal(80, Find(PackageCells.TrimEnd('#', '/')).transform.childCount);
        Assert.Equal(79, PlayerPrefs.GetInt("packageState_129", -1));
        string words = TextOf("Xiliang/guide3/content");
        // show3 shows guide3 alone of the four panels.
        Do("tap Xiliang/show3");
        Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(1, 4).Select(i => Active("Xiliang/guide" + i)));
        Do("wait 1");
        // Text is typed at ten characters a second: 10 after 1 s, and all of it after length × 0.1
        // s.
        Assert.Equal(words.Substring(0, 10), TextOf("Xiliang/guide3/content"));
        string typing = "wait " + (words.Length * 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture);
        Do(typing);
        Assert.Equal(words, TextOf("Xiliang/guide3/content"));
        // Shown again while still typing: the whole text is typed again, not the part typed so far.
        Do("tap Xiliang/show3", "wait 1.5", "tap Xiliang/show3", typing);
        Assert.Equal(words, TextOf("Xiliang/guide3/content"));
        AssertNoException();
    }

    [Fact]
    public void UpArrowSpinsTheWheelAndBlursItClamped()
    {
        Start("Wheel");
        Material blur = Find("Wheel/blur").GetComponent<MeshRenderer>().material;
        // After "key UpArrow 0.5" the blur is 0.1. After 2 s more it is at its 0.25 clamp, with
        // the wheel spinning faster than −25 about x, and DownArrow for 2 s brings it back to 0.1.
        Do("key UpArrow 0.5");
        Assert.Equal(0.1f, blur.GetFloat("_MotionAmount"), 2);
        Do("key UpArrow 2");
        Assert.Equal(0.25f, blur.GetFloat("_MotionAmount"), 3);
        Assert.True(Find("Wheel").GetComponent<Rigidbody>().angularVelocity.x < -25);
        Do("key DownArrow 2");
        Assert.Equal(0.1f, blur.GetFloat("_MotionAmount"), 2);
        AssertNoException();
    }
}
