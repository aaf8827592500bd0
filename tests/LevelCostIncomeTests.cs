/*
 * Calls LevelCostIncomeManager directly to check prices, level values, caps and what it saves in
 * PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class LevelCostIncomeTests : SceneTest
{
    static LevelCostIncomeManager levels => LevelCostIncomeManager.Instance;

    [Fact]
    public void CostsDoubleAndLevelsRaiseLengthStrengthAndEarnings()
    {
        Assert.Equal(100, levels.LengthCost());
        levels.wallet = 1000;
        levels.BuyLength();
        levels.BuyLength();
        levels.BuyStrength();
        levels.BuyOfflineEarnings();
        Assert.Equal(400, levels.LengthCost());
        Assert.Equal(200, levels.StrengthCost());
        Assert.Equal(50, levels.Length());
        Assert.Equal(4, levels.Strength());
        Assert.Equal(2, levels.OfflineEarn());
        // Two length buys cost 100 and 200, strength and offline 100 each, leaving 500, which is
        // saved as a string.
        Assert.Equal(1000 - 100 - 200 - 100 - 100, levels.wallet);
        Assert.Equal("500", PlayerPrefs.GetString(LevelCostIncomeManager.KEY_WALLET));
        Assert.Equal(2, PlayerPrefs.GetInt(LevelCostIncomeManager.KEY_LENGTH_LEVEL));
    }

    [Fact]
    public void LevelsStopAtTheirCapsAndCanBuyNeedsMoneyBelowTheCap()
    {
        levels.wallet = 100;
        // With 100 every upgrade is affordable at level 0; with 99, length and offline earnings
        // are not.
        Assert.True(levels.CanBuyLength());
        Assert.True(levels.CanBuyStrength());
        Assert.True(levels.CanBuyOfflineEarn());
        levels.wallet = 99;
        Assert.False(levels.CanBuyLength());
        Assert.False(levels.CanBuyOfflineEarn());

        // Levels set far past the caps must still give only 80 for length and 103 for strength.
        levels.setLengthLevel(50);
        levels.setStrengthLevel(500);
        levels.wallet = long.MaxValue / 2;
        Assert.Equal(80, levels.Length());
        Assert.Equal(103, levels.Strength());
        Assert.True(levels.MeetMaxLength() && levels.MeetMaxStrength());
        Assert.False(levels.CanBuyLength());
        Assert.False(levels.CanBuyStrength());
    }
}
