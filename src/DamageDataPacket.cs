/// <summary>
/// Hit report: dealer id, receiver id, the shot's unique id and damage.
/// </summary>
public class DamageDataPacket
{
    public long DamageDealerID { get; set; }
    public long DamageReceiverID { get; set; }
    public long DamageUniqueID { get; set; }
    public float DamageAmount { get; set; }
}
