/*
 * Gives each upgrade type a four-entry cost table and reads the level bought for each type from
 * the save, keyed by the enum name. HasFirstUpgrade is true once the fuel tanker level is above
 * zero, and NeedStartJump is true while the start jump level is still zero.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public enum UpgradeButtonType
{
    FUEL_TANKER,
    STARTJUMP
}

public class UpgradeInfo
{
    public int Cost;
}

public class Character
{
    // The cost of each level: index 0 is the level a bot starts with, index 1 the first upgrade.
    static readonly int[] s_fuelTankerCosts = { 0, 150, 400, 1000 };
    static readonly int[] s_startJumpCosts = { 0, 300, 800, 2000 };
    public int CurrentGold;

    public UpgradeInfo[] GetUpgradesInfo(UpgradeButtonType type)
    {
        // Any type other than FUEL_TANKER gets the start jump costs.
        int[] costs = type == UpgradeButtonType.FUEL_TANKER ? s_fuelTankerCosts : s_startJumpCosts;
        // Each call builds new UpgradeInfo objects, so callers can't change the tables.
        return costs.Select(cost => new UpgradeInfo { Cost = cost }).ToArray();
    }

    int Level(UpgradeButtonType type)
    {
        return ObscuredPrefs.GetInt(type.ToString(), 0);
    }

    public bool HasFirstUpgrade()
    {
        return Level(UpgradeButtonType.FUEL_TANKER) > 0;
    }

    public bool NeedStartJump()
    {
        return Level(UpgradeButtonType.STARTJUMP) == 0;
    }
}
