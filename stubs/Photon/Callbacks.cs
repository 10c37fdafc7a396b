// Stand-in for Photon.Realtime's callback interfaces and LoadBalancingClient's event hook (no network).
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    /// <summary>
    /// Empty, as are the next three; Photon's declare callback methods.
    /// </summary>
    public interface IConnectionCallbacks
    {
    }

    public interface IMatchmakingCallbacks
    {
    }

    public interface IInRoomCallbacks
    {
    }

    public interface ILobbyCallbacks
    {
    }

    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;

        internal void Deliver(EventData data)
        {
            EventReceived?.Invoke(data);
        }
    }
}
