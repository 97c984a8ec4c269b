/// <summary>
/// Run state: a continue flag and the lootbox count that HasLootbox returns.
/// </summary>
public class RunInformation
{
    public bool CanContinue = true;
    public int Lootboxes;

    public int HasLootbox()
    {
        return Lootboxes;
    }
}
