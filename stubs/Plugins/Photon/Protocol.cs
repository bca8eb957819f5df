// Stands in for Photon PUN's wire protocol: frames shared by the PUN stand-in and the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A frame is a 4-byte little-endian length, then a code byte and a Dictionary&lt;byte, object&gt; of parameters.
    /// Values keep their .NET types: null, bool, byte, short, int, long, float, double, string, byte[], object[],
    /// other arrays (int[], string[], int[][], bool[] ...), Hashtable, Dictionary&lt;byte, object&gt; and
    /// Dictionary&lt;string, object&gt;.
    /// </summary>
    public static class Protocol
    {
        /// <summary>Frame codes. The custom operation keeps PUN's code 100 both ways: {244: short code, 245: Hashtable}.</summary>
        public static class Code
        {
            // client to server
            public const byte Connect = 1;          // {0 userId, 1 nickName}
            public const byte JoinLobby = 2;        // {0 lobby}
            public const byte LeaveLobby = 3;
            public const byte CreateRoom = 4;       // {0 name, 1 lobby, 2 maxPlayers, 3 playerTtl, 4 emptyRoomTtl, 5 isOpen, 6 isVisible, 7 props, 8 propsForLobby, 9 nick, 10 playerProps}
            public const byte JoinRoom = 5;         // {0 name, 9 nick, 10 playerProps}
            public const byte JoinRandomRoom = 6;   // {1 lobby, 2 maxPlayers, 7 expected props, 9 nick, 10 playerProps}
            public const byte LeaveRoom = 7;
            public const byte SetPlayerProps = 8;   // {10 props}
            public const byte SetRoomFlags = 9;     // {5 isOpen?, 6 isVisible?}
            public const byte RaiseEvent = 10;      // {0 code, 1 content, 2 targetActors (null = others, 0 = the server)}
            public const byte Custom = 100;         // {244 short code, 245 Hashtable data}, answered with the same code

            // server to client
            public const byte Connected = 20;       // {0 serverTimestamp, 1 userId}
            public const byte JoinedLobby = 21;     // {0 lobby}
            public const byte LeftLobby = 22;
            public const byte LobbyStats = 23;      // {0 string[] names, 1 int[] playerCounts, 2 int[] roomCounts}
            public const byte RoomList = 24;        // {0 object[] of object[] {name, lobby props, playerCount, maxPlayers, isOpen}}
            public const byte Joined = 25;          // {0 name, 1 actorId, 2 maxPlayers, 3 isOpen, 4 isVisible, 5 props, 6 players, 7 created, 8 lobby}
            public const byte JoinFailed = 26;      // {0 request code, 1 short error code, 2 message}
            public const byte LeftRoom = 27;
            public const byte PlayerJoined = 28;    // {0 player = object[] {actorId, userId, nick, props, active}}
            public const byte PlayerLeft = 29;      // {0 actorId, 1 inactive}
            public const byte PlayerProps = 30;     // {0 actorId, 1 changed props}
            public const byte RoomProps = 31;       // {0 changed props}
            public const byte Event = 32;           // {0 code, 1 content, 2 senderId (0 = the server)}
        }

        private const byte Null = 0, Bool = 1, Byte = 2, Short = 3, Int = 4, Long = 5, Float = 6, Double = 7, String = 8,
            Bytes = 9, Array = 10, Objects = 11, Table = 12, ByteDict = 13, StringDict = 14;

        private static readonly Type[] types =
        {
            typeof(object), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float),
            typeof(double), typeof(string), typeof(byte[]), null, typeof(object[]), typeof(Hashtable),
            typeof(Dictionary<byte, object>), typeof(Dictionary<string, object>)
        };

        public static void Write(Stream stream, byte code, Dictionary<byte, object> parameters)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Encoding.UTF8);
            w.Write(0);
            w.Write(code);
            WriteValue(w, parameters ?? new Dictionary<byte, object>());
            byte[] frame = ms.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one frame; throws EndOfStreamException when the other side has closed.</summary>
        public static Dictionary<byte, object> Read(Stream stream, out byte code)
        {
            var head = new byte[4];
            stream.ReadExactly(head, 0, 4);
            var body = new byte[BitConverter.ToInt32(head, 0)];
            stream.ReadExactly(body, 0, body.Length);
            var r = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
            code = r.ReadByte();
            return (Dictionary<byte, object>)ReadValue(r);
        }

        private static byte TagOf(Type t)
        {
            if (t.IsArray && t != typeof(byte[]) && t != typeof(object[]))
            {
                return Array;
            }
            int i = System.Array.IndexOf(types, t);
            if (i < 0)
            {
                throw new NotSupportedException("Photon stand-in cannot send a " + t);
            }
            return (byte)i;
        }

        private static void WriteType(BinaryWriter w, Type t)
        {
            byte tag = TagOf(t);
            w.Write(tag);
            if (tag == Array)
            {
                WriteType(w, t.GetElementType());
            }
        }

        private static Type ReadType(BinaryReader r)
        {
            byte tag = r.ReadByte();
            return tag == Array ? ReadType(r).MakeArrayType() : types[tag];
        }

        private static void WriteValue(BinaryWriter w, object v)
        {
            if (v == null)
            {
                w.Write(Null);
                return;
            }
            byte tag = TagOf(v.GetType());
            w.Write(tag);
            switch (tag)
            {
                case Bool: w.Write((bool)v); break;
                case Byte: w.Write((byte)v); break;
                case Short: w.Write((short)v); break;
                case Int: w.Write((int)v); break;
                case Long: w.Write((long)v); break;
                case Float: w.Write((float)v); break;
                case Double: w.Write((double)v); break;
                case String: w.Write((string)v); break;
                case Bytes:
                    w.Write(((byte[])v).Length);
                    w.Write((byte[])v);
                    break;
                case Array:
                case Objects:
                    var a = (System.Array)v;
                    if (tag == Array)
                    {
                        WriteType(w, a.GetType().GetElementType());
                    }
                    w.Write(a.Length);
                    foreach (object item in a)
                    {
                        WriteValue(w, item);
                    }
                    break;
                case Table:
                    var table = (Hashtable)v;
                    w.Write(table.Count);
                    foreach (var pair in (Dictionary<object, object>)table)
                    {
                        WriteValue(w, pair.Key);
                        WriteValue(w, pair.Value);
                    }
                    break;
                case ByteDict:
                    var bd = (Dictionary<byte, object>)v;
                    w.Write(bd.Count);
                    foreach (var pair in bd)
                    {
                        w.Write(pair.Key);
                        WriteValue(w, pair.Value);
                    }
                    break;
                case StringDict:
                    var sd = (Dictionary<string, object>)v;
                    w.Write(sd.Count);
                    foreach (var pair in sd)
                    {
                        w.Write(pair.Key);
                        WriteValue(w, pair.Value);
                    }
                    break;
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            byte tag = r.ReadByte();
            int n;
            switch (tag)
            {
                case Null: return null;
                case Bool: return r.ReadBoolean();
                case Byte: return r.ReadByte();
                case Short: return r.ReadInt16();
                case Int: return r.ReadInt32();
                case Long: return r.ReadInt64();
                case Float: return r.ReadSingle();
                case Double: return r.ReadDouble();
                case String: return r.ReadString();
                case Bytes: return r.ReadBytes(r.ReadInt32());
                case Array:
                case Objects:
                    Type element = tag == Array ? ReadType(r) : typeof(object);
                    var a = System.Array.CreateInstance(element, r.ReadInt32());
                    for (int i = 0; i < a.Length; i++)
                    {
                        a.SetValue(ReadValue(r), i);
                    }
                    return a;
                case Table:
                    var table = new Hashtable();
                    n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        object key = ReadValue(r);
                        table[key] = ReadValue(r);
                    }
                    return table;
                case ByteDict:
                    var bd = new Dictionary<byte, object>();
                    n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        byte key = r.ReadByte();
                        bd[key] = ReadValue(r);
                    }
                    return bd;
                case StringDict:
                    var sd = new Dictionary<string, object>();
                    n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        string key = r.ReadString();
                        sd[key] = ReadValue(r);
                    }
                    return sd;
            }
            throw new InvalidDataException("Unknown Photon value tag " + tag);
        }
    }
}
