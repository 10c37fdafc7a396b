// Stand-in for Photon's ExitGames.Client.Photon.Hashtable (no network): a plain object-keyed dictionary.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
    }
}
