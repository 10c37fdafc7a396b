/*
 * Trigger that links players to the IUO found in its children. Entering the trigger checks
 * Condition, plays the enter sound, registers this object with the GameManager and sets the IUO
 * target, and leaving clears them. In a connected session OnUse sends a buffered Photon RPC to all
 * clients, and each one runs OnUseRPC, which plays the use sound and calls the IUO's OnUse.
 * EDITOR_OBJECT makes every callback return at once.
 */
using UnityEngine;

public class UsableObject : MonoBehaviour
{
    public bool disableButtonOnUse = true;
    public Sprite Icon;
    public AudioClip SFX_OnUse, SFX_OnTriggerEnter;
    public bool AudioFromIUO;
    private GameManager GM;

    [HideInInspector] public IUO _IUO;
    public bool EDITOR_OBJECT;

    private void Awake()
    {
        if (EDITOR_OBJECT)
            return;

        GM = GameManager.Instance;
        _IUO = GetComponentInChildren<IUO>();
    }

    void Start()
    {
        if (EDITOR_OBJECT)
            return;

        // Start runs after all Awake calls, so _IUO is set by now; UO is assigned only after
        // Initialize returns, so it is not yet set during Initialize.
        _IUO.Initialize();
        _IUO.UO = this;
    }

    public void OnUse()
    {
        if (EDITOR_OBJECT)
            return;

        if (GameManager.Instance.isConnected && GetComponent<Photon.Pun.PhotonView>())
        {
            GetComponent<Photon.Pun.PhotonView>().RPC("OnUseRPC", Photon.Pun.RpcTarget.AllBuffered);
        }
        else OnUseRPC();
    }

    [Photon.Pun.PunRPC]
    public void OnUseRPC()
    {
        // A dead target stops the use; with no target the null-conditional comparison is false and
        // the use goes ahead.
        if (_IUO.target?.HP_cur <= 0) return;

        if (!AudioFromIUO && SFXController.Instance && SFX_OnUse)
            SFXController.Instance.PlaySFX(SFX_OnUse, transform.position);

        _IUO.OnUse();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (EDITOR_OBJECT)
            return;

        if (collision.tag == "Player" && _IUO.Condition(collision.GetComponent<Creature>()))
        {
            if (DialogueSystem.Instance == null || !DialogueSystem.Instance.show)
            {
                if (!AudioFromIUO && SFXController.Instance && SFX_OnTriggerEnter)
                    SFXController.Instance.PlaySFX(SFX_OnTriggerEnter, SFXController.Instance.transform.position);

                // In a connected session only the local player's own creature registers with the
                // GameManager, while the target is set on every client.
                if (!GameManager.Instance.isConnected 
                    || (GetComponent<Photon.Pun.PhotonView>() 
                    &&collision.GetComponent<Photon.Pun.PhotonView>().IsMine))
                {
                    GM.SetIUO(this);
                }

                _IUO.target = collision.GetComponent<Creature>();

            }
        }
        
        // OnEnter is called for every collider, not just players, so the portal script can react
        // to arrows.
        _IUO.OnEnter(collision.gameObject);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (EDITOR_OBJECT)
            return;

        if (collision.tag == "Player" && collision.GetComponent<Creature>() == _IUO.target)
        {
            _IUO.target = null;
            GM.CheckIUO(this);
            _IUO.OnExit();
        }
    }

    private void OnDestroy()
    {
        if (EDITOR_OBJECT)
            return; 
        
        GM.CheckIUO(this);
    }
}
