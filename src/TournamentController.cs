using System.Collections.Generic;
using ProtoModels;
using UnityEngine;

/// <summary>
/// A knock-out bracket of eight: the human and seven computer players, paired in list order each
/// round. The human always holds slot 0, so the next opponent is in slot 1.
/// </summary>
public class Tournament
{
    public int type;
    public int round;
    public int rounds;
    public bool isOut;
    public List<LeagueMemberDAO> players = new List<LeagueMemberDAO>();

    public bool isWon()
    {
        return !isOut && players.Count == 1;
    }

    public bool isOver()
    {
        return isOut || isWon();
    }

    public LeagueMemberDAO NextOpponent()
    {
        return players[1];
    }

    /// <summary>
    /// Plays the round's other pairings, each won with a chance of the player's difficulty over the
    /// pair's summed difficulty. The human and the opponent both stay until ReportHumanScore.
    /// </summary>
    public void AdvanceToNextRound()
    {
        List<LeagueMemberDAO> next = new List<LeagueMemberDAO> { players[0], players[1] };
        for (int i = 2; i + 1 < players.Count; i += 2) {
            LeagueMemberDAO a = players[i], b = players[i + 1];
            next.Add(UnityEngine.Random.Range(0, a.difficulty + b.difficulty) < a.difficulty ? a : b);
        }
        players = next;
        round++;
    }

    /// <summary>
    /// The human goes on after a win (on equal scores too, as in the match) and is out after a loss.
    /// </summary>
    public void ReportHumanScore(int humanScore, int opponentScore)
    {
        if (humanScore >= opponentScore) {
            players.RemoveAt(1);
        } else {
            isOut = true;
        }
        TournamentController.instance.Save();
    }
}

public class TournamentController
{
    public Tournament tournament;

    static TournamentController _instance;
    public static TournamentController instance {
        get {
            if (_instance == null) {
                _instance = SavedFile.Load<TournamentController>("tournament.json");
            }
            return _instance;
        }
    }

    public void Save()
    {
        SavedFile.Save("tournament.json", this);
    }

    /// <summary>
    /// Later tournaments have harder opponents: difficulty 1 + type + a third of the seed, capped at 3.
    /// </summary>
    public void CreateTournament(int type, int flag)
    {
        int[] difficulties = new int[7];
        for (int i = 0; i < difficulties.Length; i++) {
            difficulties[i] = System.Math.Min(3, 1 + type + i / 3);
        }
        tournament = new Tournament { type = type, rounds = 3, players = LeagueController.CreateMembers(flag, difficulties) };
        Save();
    }
}
