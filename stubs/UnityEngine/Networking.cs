// Engine stand-in: UnityEngine.Networking. The game's files import the namespace but call nothing in it, so it holds only the request type's name. No part of the game.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
