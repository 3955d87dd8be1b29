/// <summary>
/// Death notice: the dying player's id and a unique id for that death.
/// </summary>
public class DeathDataPacket
{
    public long PlayerID { get; set; }
    public long UniqueDeathID { get; set; }
}
