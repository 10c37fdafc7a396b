/*
 * Caches the Container on this object in Awake and joins Photon's view serialization, where the
 * stream's IsWriting flag picks the send or receive branch.
 */
using Photon.Pun;
using UnityEngine;

public class ContainerNetworkController : MonoBehaviourPunCallbacks, IPunObservable
{
    Container _c;

    void Awake()
    {
        _c = GetComponent<Container>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {

        }
        else
        {

        }
    }
}
