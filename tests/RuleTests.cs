using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: the shop's draw and pity count, and the painting tiers.</summary>
public class RuleTests : GameTest
{
    static int Draw(int shop, out bool isFake)
    {
        object[] args = { shop, false };
        int index = (int)typeof(ShopManager).GetMethod("GetPaintingIndex", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ShopManager.Instance, args);
        isFake = (bool)args[1];
        return index;
    }

    [Fact]
    public void ShopDrawFollowsTheWeightsAndFakeRate()
    {
        Start(prefs: Saved());
        int[] tiers = new int[9];
        int fakes = 0;
        for (int i = 0; i < 1000; i++)
        {
            PlayerPrefs.SetInt("baodiCount", 0);
            tiers[PaintingManager.Instance.GetPaintingRate(Draw(0, out bool fake))]++;
            if (fake) fakes++;
        }
        // Shop 0 weighs tiers 1, 2 and 3 as 60, 30 and 10, and marks 20 percent as fake.
        Assert.InRange(tiers[1], 540, 660);
        Assert.InRange(tiers[2], 250, 350);
        Assert.InRange(tiers[3], 70, 130);
        Assert.Equal(1000, tiers[1] + tiers[2] + tiers[3]);
        Assert.InRange(fakes, 160, 240);
    }

    [Fact]
    public void PityCountRaisesTheEighthDraw()
    {
        Start(prefs: Saved());
        for (int i = 0; i < 200; i++)
        {
            // Shop 0: the pity grants the middle tier, which does not count up; the base tier never comes.
            PlayerPrefs.SetInt("baodiCount", 7);
            Assert.NotEqual(1, PaintingManager.Instance.GetPaintingRate(Draw(0, out _)));
            // Shop 1 (base tier 2): any eighth draw is raised to the top tier and the count starts again.
            PlayerPrefs.SetInt("baodiCount", 7);
            Assert.Equal(4, PaintingManager.Instance.GetPaintingRate(Draw(1, out _)));
            Assert.Equal(0, PlayerPrefs.GetInt("baodiCount", -1));
        }
        PlayerPrefs.SetInt("baodiCount", 0);
        int draws = 0;
        while (PaintingManager.Instance.GetPaintingRate(Draw(1, out _)) != 4) draws++;
        Assert.InRange(draws, 0, 7);
    }

    [Fact]
    public void PaintingIndexAndTierAreInverse()
    {
        Start(prefs: Saved());
        int[] starts = { 0, 15, 30, 40, 50, 60, 70, 80, 90 };
        for (int tier = 1; tier <= 8; tier++)
        {
            for (int i = 0; i < 50; i++)
            {
                int index = PaintingManager.Instance.GetPaintingIndex(tier);
                Assert.InRange(index, starts[tier - 1], starts[tier] - 1);
                Assert.Equal(tier, PaintingManager.Instance.GetPaintingRate(index));
            }
            Assert.Equal(tier, PaintingManager.Instance.GetPaintingRate(starts[tier - 1]));
            Assert.Equal(tier, PaintingManager.Instance.GetPaintingRate(starts[tier] - 1));
        }
    }
}
