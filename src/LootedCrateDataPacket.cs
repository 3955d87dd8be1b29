/// <summary>
/// Crate-looted notice: the crate's unique id and the looting player's id.
/// </summary>
public class LootedCrateDataPacket
{
    public long UniqueID { get; set; }
    public long PlayerID { get; set; }
}
