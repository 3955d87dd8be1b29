/*
 * Network form of a player's isle placement: the owner id plus position and rotation, wrapped in a
 * packet class for the serializer. Like the other pose structs, it stores a Vector3 and a
 * Quaternion but exposes them as newly allocated float arrays. Serialize writes them with
 * PutArray, and Deserialize rebuilds them through the private setters. Both sides use the order
 * owner, position, rotation.
 */
using UnityEngine;
using LiteNetLib.Utils;

class IsleDataPacket
{
    public IsleData IsleData { get; set; }
}

struct IsleData
{
    private long m_OwnerID;
    private Vector3 m_Position;
    private Quaternion m_Rotation;

    public long OwnerID
    {
        get { return m_OwnerID; }
        private set { m_OwnerID = value; }
    }

    public float[] Position
    {
        get { return new float[]{m_Position.x, m_Position.y, m_Position.z}; }
        private set { m_Position = new Vector3(value[0], value[1], value[2]); }
    }

    public float[] Rotation
    {
        get { return new float[]{m_Rotation.x, m_Rotation.y, m_Rotation.z, m_Rotation.w}; }
        // Expects x, y, z, w order, the same order the getter produces.
        private set { m_Rotation = new Quaternion(value[0], value[1], value[2], value[3]); }
    }
    
    public IsleData(long _OwnerID, Vector3 _Position, Quaternion _Rotation)
    {
        m_OwnerID = _OwnerID;
        m_Position = _Position;
        m_Rotation = _Rotation;
    }

    /// <summary>
    /// The arrays need at least three and four elements; extra elements are ignored.
    /// </summary>
    public IsleData(long _OwnerID, float[] _Position, float[] _Rotation)
    {
        m_OwnerID = _OwnerID;
        m_Position = new Vector3(_Position[0], _Position[1], _Position[2]);
        m_Rotation = new Quaternion(_Rotation[0], _Rotation[1], _Rotation[2], _Rotation[3]);
    }
    
    public static void Serialize(NetDataWriter _Writer, IsleData _Isle)
    {
        _Writer.Put(_Isle.OwnerID);
        _Writer.PutArray(_Isle.Position);
        _Writer.PutArray(_Isle.Rotation);
    }

    public static IsleData Deserialize(NetDataReader reader)
    {
        return new IsleData()
        {
            OwnerID = reader.GetLong(),
            Position = reader.GetFloatArray(),
            Rotation = reader.GetFloatArray()
        };
    }
}
