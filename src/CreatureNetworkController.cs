using UnityEngine;
using Photon.Pun;

public class CreatureNetworkController : MonoBehaviourPunCallbacks, IPunObservable
{
    private Creature creature;
    private bool character;

    private void Awake()
    {
        creature = GetComponent<Creature>();
        character = creature is Character;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (creature.initialed)
        {
            if (stream.IsWriting)
            {
                stream.SendNext(creature.HP_cur);
                if (character) stream.SendNext(creature.ST_cur);
            }

            else
            {
                creature.HP_cur = (float)stream.ReceiveNext();
                if (character) creature.ST_cur = (float)stream.ReceiveNext();
            }
        }
    }
}
