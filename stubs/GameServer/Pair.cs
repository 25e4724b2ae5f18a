// Server stand-in: PAIR (pairing a session through a deep link's token). No part of the game.
namespace GameServerStandIn
{
    public partial class GameServer
    {
        [Handles(CricketMessage.PAIR)]
        void OnPair(Connection c, PairMessage message, byte[] data) =>
            c.Send(new PairResultMessage { result = string.IsNullOrEmpty(message.token) ? "invalid" : "paired" });
    }
}
