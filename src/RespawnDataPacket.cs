/*
 * Per-player respawn state with level and stat multipliers, relayed by Server to every peer.
 */
using LiteNetLib.Utils;
using UnityEngine;

public class RespawnDataPacket
{
	public long PlayerID { get; set; }
	public int Level { get; set; }
	public float HPFactor { get; set; }
	public float SpeedFactor { get; set; }
	public float SteeringFactor { get; set; }
	public float DamageFactor { get; set; }
}
