// Server stand-in: a plain replacement for the game's server, for running and testing the client here. No part of the game.
// One WebSocket per client; every frame is type byte, int32 msn, int32 payload length, UTF-8 JSON, int32 binary length, bytes,
// numbered from 0 on each connection in each direction. State lives in memory while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServerStandIn
{
    /// <summary>Marks a server method that answers one message type: void M(Connection c, TMessage message, byte[] data).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HandlesAttribute : Attribute
    {
        public readonly byte Type;
        public HandlesAttribute(byte type) { Type = type; }
    }

    public partial class GameServer
    {
        private readonly WebSocketServer server;
        private readonly Dictionary<byte, MethodInfo> handlers = new Dictionary<byte, MethodInfo>();
        // Every handler runs under this lock, so the state needs no other.
        internal readonly object Lock = new object();
        internal readonly Random Random;

        public int Port { get; }

        public GameServer(int port, int seed = 0)
        {
            Port = port;
            Random = seed == 0 ? new Random() : new Random(seed);
            foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                foreach (HandlesAttribute h in m.GetCustomAttributes<HandlesAttribute>()) handlers[h.Type] = m;
            server = new WebSocketServer(System.Net.IPAddress.Loopback, port, false);
            server.AddWebSocketService<Connection>("/", c => c.Server = this);
        }

        public void Start()
        {
            server.Start();
            Log($"listening on ws://127.0.0.1:{Port}/");
        }

        public void Stop() => server.Stop();

        internal static void Log(string text) => Console.WriteLine("[server] " + text);

        // A message type's name in CricketMessage, for the log.
        internal static string TypeName(byte type) =>
            typeof(CricketMessage).GetFields().FirstOrDefault(f => f.IsLiteral && (byte)f.GetValue(null) == type)?.Name ?? type.ToString();

        internal void Receive(Connection connection, byte[] frame)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(frame), Encoding.UTF8);
            byte type = reader.ReadByte();
            int msn = reader.ReadInt32();
            string payload = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
            int binaryLength = reader.ReadInt32();
            byte[] data = binaryLength > 0 ? reader.ReadBytes(binaryLength) : null;
            lock (Lock)
            {
                Log($"RECV {TypeName(type)} msn={msn} payload={payload} binary={binaryLength}");
                if (!handlers.TryGetValue(type, out MethodInfo handler))
                {
                    Log($"type {type} not answered");
                    return;
                }
                Type messageType = handler.GetParameters()[1].ParameterType;
                object message = JsonConvert.DeserializeObject(payload, messageType) ?? Activator.CreateInstance(messageType);
                try { handler.Invoke(this, new object[] { connection, message, data }); }
                catch (TargetInvocationException e) { Log("handler failed: " + e.InnerException); }
            }
        }
    }

    /// <summary>One client's connection and the session it has taken up.</summary>
    public class Connection : WebSocketBehavior
    {
        internal GameServer Server;
        internal ServerSession Session;
        private int sendNumber;

        public void Send(CricketMessage message)
        {
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(message.type);
            writer.Write(sendNumber++);
            writer.Write(payload.Length);
            writer.Write(payload);
            writer.Write(message.data == null ? 0 : message.data.Length);
            if (message.data != null) writer.Write(message.data);
            GameServer.Log($"SEND {GameServer.TypeName(message.type)} msn={sendNumber - 1} payload={Encoding.UTF8.GetString(payload)} binary={message.data?.Length ?? 0}");
            Send(stream.ToArray());
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsBinary) Server.Receive(this, e.RawData);
        }

        // Frames go out as sent (no Nagle delay), so a reply's frames arrive together, as a game server sends them;
        // WebSocketSharp keeps the socket in a private field.
        protected override void OnOpen() =>
            ((System.Net.Sockets.TcpClient)Context.GetType().GetField("_tcpClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Context)).NoDelay = true;
    }
}
