// Stand-in for LiteNetLib 0.7's API (LiteNetLib.Utils), handing on to the real LiteNetLib 2.1.5 package:
// its NetDataWriter and NetDataReader (wrapped, so the scripts see no other members) and its
// NetPacketProcessor for the packets.
extern alias LNL;
using System;
using UnityEngine;
using Real = LNL::LiteNetLib.Utils;

namespace LiteNetLib.Utils
{
	public class NetDataWriter
	{
		internal readonly Real.NetDataWriter m_Writer;

		internal NetDataWriter( Real.NetDataWriter _Writer )
		{
			m_Writer = _Writer;
		}

		public void Put( long _Value )
		{
			m_Writer.Put( _Value );
		}

		public void Put( float _Value )
		{
			m_Writer.Put( _Value );
		}

		public void PutArray( float[] _Value )
		{
			m_Writer.PutArray( _Value );
		}
	}

	public class NetDataReader
	{
		internal readonly Real.NetDataReader m_Reader;

		internal NetDataReader( Real.NetDataReader _Reader )
		{
			m_Reader = _Reader;
		}

		public long GetLong()
		{
			return m_Reader.GetLong();
		}

		public float GetFloat()
		{
			return m_Reader.GetFloat();
		}

		public float[] GetFloatArray()
		{
			return m_Reader.GetFloatArray();
		}
	}

	public class NetSerializer
	{
		private readonly Real.NetPacketProcessor m_Processor = new Real.NetPacketProcessor();

		public void RegisterCustomType<T>( Action<NetDataWriter, T> _Writer, Func<NetDataReader, T> _Reader )
		{
			m_Processor.RegisterNestedType<T>( ( w, v ) => _Writer( new NetDataWriter( w ), v ), r => _Reader( new NetDataReader( r ) ) );
		}

		public void SubscribeReusable<TPacket, TUserData>( Action<TPacket, TUserData> _Handler ) where TPacket : class, new()
		{
			m_Processor.SubscribeReusable( _Handler );
		}

		// A packet nobody here subscribed to is skipped with the rest of its message; later events go on.
		public void ReadAllPackets<TUserData>( NetDataReader _Reader, TUserData _UserData )
		{
			try
			{
				m_Processor.ReadAllPackets( _Reader.m_Reader, _UserData );
			}
			catch( Real.ParseException e )
			{
				Debug.Log( "[NET] Packet skipped: " + e.Message );
			}
		}

		public byte[] Serialize<TPacket>( TPacket _Packet ) where TPacket : class, new()
		{
			Real.NetDataWriter writer = new Real.NetDataWriter();
			m_Processor.Write( writer, _Packet );
			return writer.CopyData();
		}
	}
}
