// Stands in for the game's realtime room server: pairs players into rooms of two on 127.0.0.1 and relays their messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Lines from a player: "JOIN type" (the next waiting room of that type, or a new one), "ROOM name" (the
/// room of that name), "LEAVE", "DATA base64" (to the others in the room). To a player: "JOINED name others",
/// "ENTER" and "EXIT" as another player comes or goes, and the others' "DATA" lines.
/// </summary>
public static class RoomServer
{
	class Player
	{
		public StreamWriter writer;
		public Room room;
	}

	class Room
	{
		public string name, type;
		public List<Player> players = new List<Player>();
	}

	static readonly object gate = new object();
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

	public static void Main(string[] args)
	{
		TcpListener listener = Start(int.Parse(args[0]));
		Console.WriteLine("Room server on " + listener.LocalEndpoint);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Listens on this machine (port 0: any free one) and serves each player on a thread of its own.</summary>
	public static TcpListener Start(int port)
	{
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(() => {
			while (true) {
				TcpClient tcp = listener.AcceptTcpClient();
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(TcpClient tcp)
	{
		var player = new Player { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" } };
		var reader = new StreamReader(tcp.GetStream());
		try {
			string line;
			while ((line = reader.ReadLine()) != null) {
				int space = line.IndexOf(' ');
				string arg = space < 0 ? "" : line.Substring(space + 1);
				lock (gate) {
					if (line.StartsWith("JOIN ")) Join(player, WaitingRoom(arg));
					else if (line.StartsWith("ROOM ")) Join(player, NamedRoom(arg));
					else if (line == "LEAVE") Leave(player);
					else if (line.StartsWith("DATA ") && player.room != null) ToOthers(player, line);
				}
			}
		} catch (IOException) {
		}
		lock (gate) Leave(player);
		tcp.Close();
	}

	static Room WaitingRoom(string type)
	{
		foreach (Room room in rooms.Values) {
			if (room.type == type && room.players.Count == 1) return room;
		}
		return NamedRoom(Guid.NewGuid().ToString("N"), type);
	}

	static Room NamedRoom(string name, string type = null)
	{
		Room room;
		if (!rooms.TryGetValue(name, out room)) rooms[name] = room = new Room { name = name, type = type };
		return room;
	}

	static void Join(Player player, Room room)
	{
		Leave(player);
		Write(player, "JOINED " + room.name + " " + room.players.Count);
		ToOthers(player, "ENTER", room);
		room.players.Add(player);
		player.room = room;
	}

	static void Leave(Player player)
	{
		Room room = player.room;
		if (room == null) return;
		room.players.Remove(player);
		player.room = null;
		ToOthers(player, "EXIT", room);
		if (room.players.Count == 0) rooms.Remove(room.name);
	}

	static void ToOthers(Player player, string line, Room room = null)
	{
		foreach (Player other in (room ?? player.room).players) {
			if (other != player) Write(other, line);
		}
	}

	static void Write(Player player, string line)
	{
		try {
			player.writer.WriteLine(line);
		} catch (IOException) {
		} catch (ObjectDisposedException) {
		}
	}
}
