using Photon.Pun;
using UnityEngine;

// Destructible chest or barrel. Each point of damage takes one hp; at 0 it breaks, scatters coins
// worth its price plus its loot, and is removed.
public class Container : MonoBehaviour
{
    public int hp = 1;
    public float price;
    // Hidden containers are left alone by mobs and traps; only the player's own hits break them.
    public bool hide;
    public bool canBeDestroyedByTrap = true;
    // Arrows shot from right next to a barricade pass over it.
    public bool canBarricadeArch;
    public GameObject DamageParticles;
    // Coin drops (ItemDrop), cheapest first; each is worth PricePerUnit * Value.
    public GameObject[] coins = new GameObject[0];
    public GameObject[] loot = new GameObject[0];
    public int maxCoins = 8;

    private float damageLeft;
    private bool broken;

    public void SetDamage(float damage = 1, bool byMob = false, bool destroy = false)
    {
        if (broken || (hide && byMob))
            return;

        damageLeft += damage;
        int whole = (int)damageLeft;
        hp -= whole;
        damageLeft -= whole;

        if (hp <= 0 || destroy)
            Break();
    }

    private void Break()
    {
        broken = true;
        hp = 0;

        if (DamageParticles)
            Destroy(Instantiate(DamageParticles, transform.position, Quaternion.identity), 1f);

        float left = price;
        int count = 0;
        for (int i = coins.Length - 1; i >= 0 && count < maxCoins; i--)
        {
            ItemDrop coin = coins[i].GetComponent<ItemDrop>();
            int worth = coin.PricePerUnit * coin.Value;
            while (worth > 0 && left >= worth && count < maxCoins)
            {
                Drop(coins[i]);
                left -= worth;
                count++;
            }
        }

        foreach (GameObject go in loot)
            Drop(go);

        if (GameManager.Instance && GameManager.Instance.isConnected && GetComponent<PhotonView>())
            PhotonNetwork.Destroy(gameObject);
        else
            Destroy(gameObject);
    }

    private void Drop(GameObject prefab)
    {
        GameObject go = PhotonNetwork.Instantiate(prefab.name, transform.position, Quaternion.identity, 0);
        if (go.GetComponent<ItemDrop>())
            go.GetComponent<ItemDrop>().Init(1.5f);
    }
}
