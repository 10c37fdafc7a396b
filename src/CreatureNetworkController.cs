/*
 * Keeps a creature's current HP, and its current ST when it is a Character, in step over Photon:
 * the writing side sends them and every other side reads them back.
 */
using UnityEngine;
using Photon.Pun;

public class CreatureNetworkController : MonoBehaviourPunCallbacks, IPunObservable
{
    private Creature creature;
    private bool isCharacter;

    private void Awake()
    {
        creature = GetComponent<Creature>();
        isCharacter = creature is Character;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (creature.initialed)
        {
            if (stream.IsWriting)
            {
                stream.SendNext(creature.HP_cur);
                if (isCharacter) stream.SendNext(creature.ST_cur);
            }

            else
            {
                creature.HP_cur = (float)stream.ReceiveNext();
                // Reads must follow the write order, HP first and then ST.
                if (isCharacter) creature.ST_cur = (float)stream.ReceiveNext();
            }
        }
    }
}
