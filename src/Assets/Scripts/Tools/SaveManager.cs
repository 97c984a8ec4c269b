/*
 * A shared instance that writes ints to the save and treats a nonzero Rated value as rated.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class SaveManager
{
    public static SaveManager instance = new SaveManager();

    public void SetInt(string key, int value)
    {
        ObscuredPrefs.SetInt(key, value);
    }

    public bool HasRated()
    {
        return ObscuredPrefs.GetInt("Rated", 0) != 0;
    }
}
