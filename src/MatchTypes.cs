using UnityEngine;

namespace Protocol {}
namespace ProtoSerializer {}
namespace GG {}

// Told of a match's start and end instead of the usual rewards (MatchParameters.eventsDelegate).
public interface MatchEventsDelegate
{
    void StartMatch(MatchController match);
    void MatchComplete(MatchController match, int totalScoreDifference);
}

public enum ArenaType
{
    Default
}
