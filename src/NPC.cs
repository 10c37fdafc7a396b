/*
 * A creature that can hold dialogue nodes for DialogueSystem and hands its frame and physics
 * updates to its controller, cast to AIController. Death clears it as the target of the local
 * player and of every listed player.
 */
using UnityEngine;
using Photon.Pun;
using SmartLocalization;


public class NPC : Creature {
    [Header("NPC")]
    public bool atFight;
    /// <summary>
    /// Index into Nodes of the node DialogueSystem starts a conversation from.
    /// </summary>
    public int dialogueIndex;
    public string Dialogue;
    public DialogueNode[] Nodes;
    public GameObject RangeObj, WeaponRightHandSprite;
    PlayerController PC;

    private void Awake()
    {
        Init();
    }

    public void Staing() {
    }

	// Update is called once per frame
	void Update () {
        ((AIController)ctrl).UpdateTick();
    }
    private void FixedUpdate()
    {
        ((AIController)ctrl).FixedUpdateTick();
    }

    /// <summary>
    /// Runs as a Photon RPC. If the local player was targeting this NPC and has auto-target on or a
    /// locked target, it picks a new target before this object is destroyed.
    /// </summary>
    [PunRPC]
    public override void Death()
    {
        if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().GetComponent<PlayerController>().playerTarget == this)
        {
            GameManager.Instance.Player_Mine().GetComponent<PlayerController>().playerTarget = null;
        }
        foreach (Character i in GameManager.Instance.playerList)
        {
            if (i && i.ctrl.playerTarget == this)
            {
                i.ctrl.playerTarget = null;
                if (i == GameManager.Instance.Player_Mine())
                {
                    if (SettingsManager.Instance.main_autoTarget.isOn || GameManager.Instance.Player_Mine().GetComponent<PlayerController>().lockTarget)
                    {
                        GameManager.Instance.Player_Mine().GetComponent<Controller>().UpdTarget(Vector2.zero);
                    }
                }
            }
        }
        CreateBlood(); Destroy(gameObject);
    }
}
