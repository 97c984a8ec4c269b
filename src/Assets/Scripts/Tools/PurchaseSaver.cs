/*
 * Keeps purchases as save flags: a nonzero AdCleaner or GoldBoot value counts as owned, and
 * unlocking a skin stores 1 under its product name.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public static class PurchaseSaver
{
    public static bool HasAdCleaner()
    {
        return ObscuredPrefs.GetInt("AdCleaner", 0) != 0;
    }

    public static bool HasGoldBoot()
    {
        return ObscuredPrefs.GetInt("GoldBoot", 0) != 0;
    }

    public static void UnlockSkin(string productName)
    {
        ObscuredPrefs.SetInt(productName, 1);
    }
}
