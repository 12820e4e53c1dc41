// Stands in for the game's leaderboard server: its table of players, kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GGServerRequestsBackend : MonoBehaviour
{
	public class UpdateRequest
	{
		public int level;
		public string name, country;
		public int score;

		public UpdateRequest(int level, string name, string country)
		{
			this.level = level;
			this.name = name;
			this.country = country;
		}

		public void SetScore(int score) { this.score = score; }
	}

	/// <summary>The answer to a request; for a position request, the player's row and rank (1 = first), or found false.</summary>
	public class ServerRequest
	{
		public bool found;
		public string name;
		public int position, score;
	}

	class Row
	{
		public string pid, name, country;
		public int level, score;
	}

	static string TablePath { get { return Application.persistentDataPath + "/leaderboard.txt"; } }
	static string PidPath { get { return Application.persistentDataPath + "/pid.txt"; } }

	/// <summary>The signed-in player's id on the server; made on first sign-in.</summary>
	public string pid
	{
		get {
			if (!File.Exists(PidPath)) File.WriteAllText(PidPath, Guid.NewGuid().ToString("N"));
			return File.ReadAllText(PidPath);
		}
	}

	static List<Row> Load()
	{
		if (!File.Exists(TablePath)) return new List<Row>();
		return File.ReadAllLines(TablePath).Select(line => line.Split('\t')).Select(f => new Row {
			pid = f[0], name = f[1], country = f[2], level = int.Parse(f[3]), score = int.Parse(f[4]) }).ToList();
	}

	/// <summary>Updates the signed-in player's row: name, country and level as given, the score added.</summary>
	public void UpdateUser(UpdateRequest request, Action<ServerRequest> onComplete)
	{
		List<Row> rows = Load();
		string id = pid;
		Row row = rows.Find(r => r.pid == id);
		if (row == null) rows.Add(row = new Row { pid = id });
		row.name = request.name;
		row.country = request.country;
		row.level = request.level;
		row.score += request.score;
		File.WriteAllLines(TablePath, rows.Select(r => string.Join("\t", r.pid, r.name, r.country, r.level, r.score)));
		onComplete(new ServerRequest { found = true, name = row.name, score = row.score });
	}

	/// <summary>The player's rank by score.</summary>
	public void GetPlayerPosition(string playerPid, Action<ServerRequest> onComplete)
	{
		List<Row> rows = Load().OrderByDescending(r => r.score).ToList();
		int index = rows.FindIndex(r => r.pid == playerPid);
		if (index < 0) {
			onComplete(new ServerRequest());
			return;
		}
		onComplete(new ServerRequest { found = true, name = rows[index].name, position = index + 1, score = rows[index].score });
	}
}
