/*
 * Tracks one match by applying match messages in the order they arrive. HandleMatchCreateSuccess
 * builds the Fixture and resolves both clubs from the session's Game. HandleMatchState then copies
 * the settings and toss outcome in and creates the Scorer on first use. Over, innings and delivery
 * messages go straight to that Scorer. batterReady is raised by a batter-ready message and lowered
 * at each innings start and delivery. The end and statistics messages are stored for reading.
 */
using System.Collections.Generic;
using UnityEngine;

public class Match
{
    /// <summary>
    /// These codes arrive through MatchStateMessage.state. The field is an int, so a value outside
    /// 0 to 6 is stored as given.
    /// </summary>
    public const byte STATE_START = 0;
    public const byte STATE_ORDERS = 1;
    public const byte STATE_COIN_TOSS_CALL = 2;
    public const byte STATE_COIN_TOSS_CHOOSE = 3;
    public const byte STATE_PLAY = 4;
    public const byte STATE_AUTO_MATCH_REQUEST = 5;
    public const byte STATE_FINISHED = 6;

    /// <summary>
    /// These serve as indices into clubs and as the values stored in Fixture.TeamWonToss.
    /// </summary>
    public const byte TEAM_HOME = 0;
    public const byte TEAM_AWAY = 1;

    public const int NUM_PLAYERS = 11;
    public const int NUM_BOWLERS = 4;
    /// <summary>
    /// Balls per over; Score.GetDecimalOvers divides by it.
    /// </summary>
    public const int NUM_DELIVERIES = 6;

    public const int MATCH_END_WIN = 0;
    public const int MATCH_END_FORFEIT = 1;

    public string id;
    public string cityName;
    private Fixture Fixture;
    public Club[] clubs;
    public int autoMatchRequestTeam;
    public int state;
    public int numInnings;
    public int numOvers;
    public int WinningTeam;
    public int EndType;
    public Scorer Scorer;
    public StatisticsMatchMessage StatisticsMatch;
    public bool isForfeited;
    public bool batterReady;
    public bool autoMatch;
    /// <summary>
    /// Taken from the session at construction; club lookups index its Clubs list.
    /// </summary>
    private readonly Game game;

    public Match(Session session)
    {
        game = session.Game;
        clubs = new Club[2];
    }

    /// <summary>
    /// Must run before HandleMatchState, which writes into the Fixture created here. Club ids are
    /// used as positions in game.Clubs, so an id outside the list throws.
    /// </summary>
    public void HandleMatchCreateSuccess(MatchCreateSuccessMessage msg)
    {
        id = msg.id;
        cityName = msg.cityName;
        Fixture = new Fixture
        {
            Deliveries = new List<Delivery>(),
            HomeClubId = msg.homeClubId,
            AwayClubId = msg.awayClubId
        };
        clubs[TEAM_HOME] = game.Clubs[msg.homeClubId];
        clubs[TEAM_AWAY] = game.Clubs[msg.awayClubId];
        autoMatch = msg.autoMatch;
    }

    public void HandleMatchState(MatchStateMessage msg)
    {
        numOvers = msg.numOvers;
        numInnings = msg.numInnings;
        autoMatchRequestTeam = msg.autoMatchRequestTeam;
        state = msg.state;
        // awayWonToss true gives TEAM_AWAY (1); false gives TEAM_HOME (0).
        Fixture.TeamWonToss = msg.awayWonToss ? TEAM_AWAY : TEAM_HOME;
        Fixture.ChoseToBat = msg.choseToBat;

        // The Scorer is built once, on the first state message, so its NumOvers keeps that
        // message's value even if later states change numOvers.
        if (Scorer == null)
        {
            Scorer = new Scorer(game, Fixture) {NumOvers = numOvers};
        }
        // Every state message, including the first, is also passed to the Scorer.
        Scorer.HandleMatchState(msg);
    }

    public void HandleBatterReady(BatterReadyMessage msg)
    {
        batterReady = true;
    }

    /// <summary>
    /// This and the other Scorer-forwarding handlers need a MatchStateMessage to have arrived
    /// first, since the Scorer is null until then.
    /// </summary>
    public void HandleOverStart(OverStartMessage msg)
    {
        Scorer.HandleOverStart(msg);
    }


    public void HandleInningsStart(InningsStartMessage msg)
    {
        Scorer.HandleInningsStart(msg);
        // Lowered only after the Scorer has handled the innings start.
        batterReady = false;
    }

    public void HandleDeliveryStart(DeliveryStartMessage msg)
    {
        Scorer.HandleDeliveryStart(msg);
    }

    public void HandleDelivery(DeliveryMessage msg)
    {
        // Lowered before the Scorer sees the delivery.
        batterReady = false;
        Scorer.HandleDeliveryMessage(msg);
    }
    
    public void HandleMatchEnd(MatchEndMessage msg)
    {
        WinningTeam = msg.winningTeam;
        EndType = msg.endType;
        // Only MATCH_END_FORFEIT (1) marks the match forfeited; MATCH_END_WIN or any other value
        // leaves it false.
        isForfeited = msg.endType == MATCH_END_FORFEIT;
    }

    public void HandleMatchAutoRequest(MatchAutoRequestMessage msg)
    {
    }

    public void HandleMatchAutoResponse(MatchAutoResponseMessage msg)
    {
    }

    public void HandleStatisticsMatch(StatisticsMatchMessage msg)
    {
        // Kept as received, replacing any earlier one.
        StatisticsMatch = msg;
    }
}
