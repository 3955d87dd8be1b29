/// <summary>
/// Join or leave notice for a player id; the client removes that player when Connected is false.
/// </summary>
class PlayerConnectionInfoPacket
{
    public long PlayerID { get; set; }
    public bool Connected { get; set; }
}
