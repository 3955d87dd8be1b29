/*
 * Network form of a boat's pose: the player id, position and rotation, wrapped in a packet class
 * for the serializer. The Vector3 and Quaternion are kept privately and exposed as fresh float
 * arrays. Serialize writes the id and then both arrays, and Deserialize reads them back in that
 * order through the private setters. Receivers rebuild the Vector3 and Quaternion from the arrays.
 */
using UnityEngine;
using LiteNetLib.Utils;

class PlayerDataPacket
{
    public PlayerData PlayerData { get; set; }
}

struct PlayerData
{
    private long m_ID;
    private Vector3 m_Position;
    private Quaternion m_Rotation;

    public long ID
    {
        get { return m_ID; }
        private set { m_ID = value; }
    }

    public float[] Position
    {
        get { return new float[]{m_Position.x, m_Position.y, m_Position.z}; }
        private set { m_Position = new Vector3(value[0], value[1], value[2]); }
    }

    public float[] Rotation
    {
        get { return new float[]{m_Rotation.x, m_Rotation.y, m_Rotation.z, m_Rotation.w}; }
        // Needs at least four elements in x, y, z, w order, matching the getter.
        private set { m_Rotation = new Quaternion(value[0], value[1], value[2], value[3]); }
    }
    
    public PlayerData(long _ID, Vector3 _Position, Quaternion _Rotation)
    {
        m_ID = _ID;
        m_Position = _Position;
        m_Rotation = _Rotation;
    }

    /// <summary>
    /// Same array length rules as the setters: at least three and four elements.
    /// </summary>
    public PlayerData(long _ID, float[] _Position, float[] _Rotation)
    {
        m_ID = _ID;
        m_Position = new Vector3(_Position[0], _Position[1], _Position[2]);
        m_Rotation = new Quaternion(_Rotation[0], _Rotation[1], _Rotation[2], _Rotation[3]);
    }

    public static void Serialize(NetDataWriter _Writer, PlayerData _Player)
    {
        _Writer.Put(_Player.ID);
        _Writer.PutArray(_Player.Position);
        _Writer.PutArray(_Player.Rotation);
    }

    public static PlayerData Deserialize(NetDataReader reader)
    {
        return new PlayerData()
        {
            ID = reader.GetLong(),
            Position = reader.GetFloatArray(),
            Rotation = reader.GetFloatArray()
        };
    }
}
