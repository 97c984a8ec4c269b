/// <summary>
/// A single shared instance holding the chosen game mode in memory.
/// </summary>
public class LocalSaveData
{
    public static LocalSaveData instance = new LocalSaveData();
    public LevelState GameMode;
}
