// Stand-in for Photon PUN's PhotonRigidbody2DView: with no other client there is nothing to sync.
namespace Photon.Pun
{
    public class PhotonRigidbody2DView : MonoBehaviourPun, IPunObservable
    {
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
        }
    }
}
