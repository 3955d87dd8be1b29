/*
 * Carries one cannonball shot over the network. The packet class wraps a struct holding the
 * shooter id, the shot's unique id, position, rotation, initial speed and damage. Serialize writes
 * these as two longs, a position float array, a rotation float array and two floats, and
 * Deserialize reads them back in that same order, so the two methods must change together.
 * Position and rotation are stored as Vector3 and Quaternion but exposed as float arrays, which is
 * the form PutArray and GetFloatArray carry.
 */
using UnityEngine;
using LiteNetLib.Utils;

class CanonballDataPacket
{
    public CanonballData CanonballData { get; set; }
}

struct CanonballData
{
    private long m_OwnerID;
    private long m_UniqueID;
    private Vector3 m_Position;
    private Quaternion m_Rotation;
    private float m_InitialSpeed;
    private float m_Damage;

    public long OwnerID
    {
        get { return m_OwnerID; }
        private set { m_OwnerID = value; }
    }

    public long UniqueID
    {
        get { return m_UniqueID; }
        private set { m_UniqueID = value; }
    }

    public float[] Position
    {
        // Builds a new three-element array on every read, so writing into the returned array never
        // changes the struct.
        get { return new float[]{m_Position.x, m_Position.y, m_Position.z}; }
        // Reads only indexes 0 to 2: a shorter array throws IndexOutOfRangeException and extra
        // elements are ignored.
        private set { m_Position = new Vector3(value[0], value[1], value[2]); }
    }

    public float[] Rotation
    {
        // Element order is x, y, z, w, which is the argument order the setter passes to the
        // Quaternion constructor.
        get { return new float[]{m_Rotation.x, m_Rotation.y, m_Rotation.z, m_Rotation.w}; }
        private set { m_Rotation = new Quaternion(value[0], value[1], value[2], value[3]); }
    }

    public float InitialSpeed
    {
        get { return m_InitialSpeed; }
        private set { m_InitialSpeed = value; }
    }

    public float Damage
    {
        get { return m_Damage; }
        private set { m_Damage = value; }
    }

    public CanonballData(long _OwnerID, long _UniqueID, Vector3 _Position, Quaternion _Rotation, float _InitialSpeed, float _Damage)
    {
        m_OwnerID = _OwnerID;
        m_UniqueID = _UniqueID;
        m_Position = _Position;
        m_Rotation = _Rotation;
        m_InitialSpeed = _InitialSpeed;
        m_Damage = _Damage;
    }

    /// <summary>
    /// Same array rules as the setters: at least three position and four rotation elements are
    /// needed.
    /// </summary>
    public CanonballData(long _OwnerID, long _UniqueID, float[] _Position, float[] _Rotation, float _InitialSpeed, float _Damage)
    {
        m_OwnerID = _OwnerID;
        m_UniqueID = _UniqueID;
        m_Position = new Vector3(_Position[0], _Position[1], _Position[2]);
        m_Rotation = new Quaternion(_Rotation[0], _Rotation[1], _Rotation[2], _Rotation[3]);
        m_InitialSpeed = _InitialSpeed;
        m_Damage = _Damage;
    }

    public static void Serialize(NetDataWriter _Writer, CanonballData _Canonball)
    {
        // Write order has to match the read order in Deserialize exactly, since the stream has no
        // field tags.
        _Writer.Put(_Canonball.OwnerID);
        _Writer.Put(_Canonball.UniqueID);
        _Writer.PutArray(_Canonball.Position);
        _Writer.PutArray(_Canonball.Rotation);
        _Writer.Put(_Canonball.InitialSpeed);
        _Writer.Put(_Canonball.Damage);
    }

    public static CanonballData Deserialize(NetDataReader reader)
    {
        // Object initializer assignments run top to bottom, so the reader is consumed in the same
        // order Serialize wrote; the private setters are reachable because this code is inside the
        // struct.
        return new CanonballData()
        {
            OwnerID = reader.GetLong(),
            UniqueID = reader.GetLong(),
            Position = reader.GetFloatArray(),
            Rotation = reader.GetFloatArray(),
            InitialSpeed = reader.GetFloat(),
            Damage = reader.GetFloat(),
        };
    }
}
