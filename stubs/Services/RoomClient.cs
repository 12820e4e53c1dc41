// Stands in for the realtime room service's client library: a line client of stubs/RoomServer.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// One connection to the room server. A reader thread queues what the server sends; the game takes it
/// with TryReceive on its own thread.
/// </summary>
public class RoomClient
{
	/// <summary>The room server, "host:port": environment variable BOCCE_ROOM_SERVER, else this machine.</summary>
	public static string Address { get { return Environment.GetEnvironmentVariable("BOCCE_ROOM_SERVER") ?? "127.0.0.1:7777"; } }

	TcpClient tcp;
	StreamWriter writer;
	readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
	volatile bool open;

	public bool connected { get { return open; } }

	public RoomClient(string address)
	{
		string[] parts = address.Split(':');
		try {
			tcp = new TcpClient(parts[0], int.Parse(parts[1]));
		} catch (SocketException) {
			return;
		}
		tcp.NoDelay = true;
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
		open = true;
		var reader = new StreamReader(tcp.GetStream());
		new Thread(() => {
			try {
				string line;
				while ((line = reader.ReadLine()) != null) received.Enqueue(line);
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
			open = false;
		}) { IsBackground = true }.Start();
	}

	/// <summary>One line to the server: JOIN type, ROOM name, LEAVE or DATA base64.</summary>
	public void Send(string line)
	{
		if (!open) return;
		try {
			writer.WriteLine(line);
		} catch (IOException) {
			open = false;
		}
	}

	/// <summary>The next line from the server, split into its kind (JOINED, ENTER, EXIT, DATA) and the rest.</summary>
	public bool TryReceive(out string kind, out string data)
	{
		kind = data = null;
		string line;
		if (!received.TryDequeue(out line)) return false;
		int space = line.IndexOf(' ');
		kind = space < 0 ? line : line.Substring(0, space);
		data = space < 0 ? "" : line.Substring(space + 1);
		return true;
	}

	public void Close()
	{
		open = false;
		if (tcp != null) tcp.Close();
	}
}
