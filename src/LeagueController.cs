using System;
using System.Collections.Generic;
using ProtoModels;
using UnityEngine;

namespace ProtoModels
{
    public class LeagueMemberDAO
    {
        public string name;
        public int flag;
        public int difficulty;
        public bool isHuman;
        public int prevRank;
        public int wins;
        public int points;
    }
}

/// <summary>
/// A league of the human and seven computer players, each meeting every other once (round robin).
/// Saved to league.json under persistentDataPath after every change.
/// </summary>
public class LeagueController
{
    static readonly string[] Names = { "Marco", "Luigi", "Giulia", "Pierre", "Hans", "Carlos", "Ivan", "Sofia", "Nikos", "Ana" };
    static readonly int[] Difficulties = { 1, 1, 2, 2, 2, 3, 3 };
    // The free version waits this long between league matches; a Pro version does not wait.
    static readonly TimeSpan MatchWait = TimeSpan.FromMinutes(30);

    public List<LeagueMemberDAO> members = new List<LeagueMemberDAO>();
    public int round;
    public long nextMatchTicks;

    static LeagueController _instance;
    public static LeagueController instance {
        get {
            if (_instance == null) {
                _instance = SavedFile.Load<LeagueController>("league.json");
            }
            return _instance;
        }
    }

    void Save()
    {
        SavedFile.Save("league.json", this);
    }

    public void CreateLeagueWithFlag(int flag)
    {
        members = CreateMembers(flag, Difficulties);
        round = 0;
        nextMatchTicks = 0;
        for (int i = 0; i < members.Count; i++) {
            members[i].prevRank = i;
        }
        Save();
    }

    /// <summary>
    /// The human first (the player's name, or "You", with that flag), then one computer player of
    /// each difficulty, with names and flags drawn without repeats. Tournaments are made the same way.
    /// </summary>
    public static List<LeagueMemberDAO> CreateMembers(int flag, int[] difficulties)
    {
        string name = GGPlayerSettings.instance.Name();
        List<LeagueMemberDAO> list = new List<LeagueMemberDAO>();
        list.Add(new LeagueMemberDAO { name = name != "Anonymous" ? name : "You", flag = flag, difficulty = 1, isHuman = true });
        List<string> names = new List<string>(Names);
        List<int> flags = new List<int>();
        for (int i = 0; i < GameConstants.Instance.FlagsFilenames.Length; i++) {
            if (i != flag) flags.Add(i);
        }
        foreach (int difficulty in difficulties) {
            int nameIndex = UnityEngine.Random.Range(0, names.Count);
            int flagIndex = UnityEngine.Random.Range(0, flags.Count);
            list.Add(new LeagueMemberDAO { name = names[nameIndex], flag = flags[flagIndex], difficulty = difficulty });
            names.RemoveAt(nameIndex);
            flags.RemoveAt(flagIndex);
        }
        return list;
    }

    public bool isLeagueInProgress()
    {
        return members.Count > 0;
    }

    int Rounds()
    {
        return members.Count - 1;
    }

    public bool isLeagueOver()
    {
        return isLeagueInProgress() && round >= Rounds();
    }

    public int MatchesRemaining()
    {
        return Rounds() - round;
    }

    /// <summary>
    /// Circle method: member 0 (the human) stays, the others rotate one place each round.
    /// Returns the index of the member that i meets in round r.
    /// </summary>
    int OpponentIndex(int i, int r)
    {
        int n = Rounds();
        if (i == 0) return 1 + r % n;
        int p = (i - 1 - r + n) % n;
        if (p == 0) return 0;
        return 1 + (n - p + r) % n;
    }

    public LeagueMemberDAO HumanPlayer()
    {
        return members[0];
    }

    public LeagueMemberDAO NextOpponent()
    {
        return members[OpponentIndex(0, round)];
    }

    public bool isNextMatchActive()
    {
        return isLeagueInProgress() && !isLeagueOver() && TimeTillNextMatchActive() <= TimeSpan.Zero;
    }

    public TimeSpan TimeTillNextMatchActive()
    {
        if (ConfigBase.instance.isProVersion) return TimeSpan.Zero;
        TimeSpan span = new DateTime(nextMatchTicks, DateTimeKind.Utc) - DateTime.UtcNow;
        return span > TimeSpan.Zero ? span : TimeSpan.Zero;
    }

    /// <summary>
    /// Called before the match loads: the ranks from before the round are kept for the arrows, the
    /// round counter moves on and the wait for the next match starts. The result comes later
    /// through ReportGameScore, for the round just left.
    /// </summary>
    public void AdvanceToNextRound()
    {
        foreach (LeagueMemberDAO m in members) {
            m.prevRank = RankForMember(m);
        }
        round++;
        nextMatchTicks = (DateTime.UtcNow + MatchWait).Ticks;
        Save();
    }

    /// <summary>
    /// Records the human's match of the last round and plays that round's other pairings, each
    /// won with a chance of the member's difficulty over the pair's summed difficulty.
    /// </summary>
    public void ReportGameScore(int humanScore, int opponentScore)
    {
        int r = round - 1;
        Record(members[0], humanScore, members[OpponentIndex(0, r)], opponentScore);
        for (int i = 1; i < members.Count; i++) {
            int j = OpponentIndex(i, r);
            if (j <= i) continue;
            LeagueMemberDAO a = members[i], b = members[j];
            int loserScore = UnityEngine.Random.Range(0, 10);
            if (UnityEngine.Random.Range(0, a.difficulty + b.difficulty) < a.difficulty) {
                Record(a, 10, b, loserScore);
            } else {
                Record(a, loserScore, b, 10);
            }
        }
        Save();
    }

    void Record(LeagueMemberDAO a, int scoreA, LeagueMemberDAO b, int scoreB)
    {
        a.points += scoreA;
        b.points += scoreB;
        // As in the match, the first player counts as the winner on equal scores.
        if (scoreA >= scoreB) a.wins++; else b.wins++;
    }

    /// <summary>
    /// More wins rank higher, then more points; a remaining tie keeps the member order (the human
    /// first).
    /// </summary>
    public List<LeagueMemberDAO> CreateListSortedByRank()
    {
        List<LeagueMemberDAO> list = new List<LeagueMemberDAO>(members);
        list.Sort((a, b) => a.wins != b.wins ? b.wins - a.wins : a.points != b.points ? b.points - a.points : members.IndexOf(a) - members.IndexOf(b));
        return list;
    }

    public int RankForMember(LeagueMemberDAO member)
    {
        return CreateListSortedByRank().IndexOf(member);
    }

    public void ResetLeague()
    {
        members = new List<LeagueMemberDAO>();
        round = 0;
        nextMatchTicks = 0;
        Save();
    }
}
