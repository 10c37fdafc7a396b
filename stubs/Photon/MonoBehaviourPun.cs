// Stand-in for Photon PUN's MonoBehaviourPun: a MonoBehaviour with its GameObject's PhotonView cached.
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                if (cachedView == null)
                    cachedView = GetComponent<PhotonView>();
                return cachedView;
            }
        }
    }
}
