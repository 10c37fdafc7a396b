/*
 * Gives the first SpriteRenderer in its hierarchy a random sprite from spriteList in Awake, and
 * again on each enable when randomOnEnable is set. The same index picks alternative's sprite from
 * altSpriteList, and changeMask copies the sprite into the SpriteMask.
 */
using UnityEngine;

public class RandomSprite : MonoBehaviour {

    public Sprite[] spriteList;
    public bool randomOnEnable; 
    private SpriteRenderer SR;
    public bool changeMask;
    public SpriteRenderer alternative;
    public Sprite[] altSpriteList;

    private void OnEnable()
    {
        // Awake runs before the first OnEnable, so SR is already cached here.
        if(randomOnEnable)
        {
            int index = Random.Range(0, spriteList.Length);
            SR.sprite = spriteList[index];
            if(changeMask == true)
            {
                GetComponent<SpriteMask>().sprite = SR.sprite;
            }
            if(alternative)
                alternative.sprite = altSpriteList[index];
        }
    }
    
    private void Awake () {
        int index = Random.Range(0, spriteList.Length);
        SR = GetComponentInChildren<SpriteRenderer>();
        SR.sprite = spriteList[index];
        if(changeMask == true)
        {
            GetComponent<SpriteMask>().sprite = SR.sprite;
        }
        if(alternative)
            alternative.sprite = altSpriteList[index];
	}
}
