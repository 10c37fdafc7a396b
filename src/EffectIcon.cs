using UnityEngine;
using UnityEngine.UI;

// HUD icon of one effect: the fill and the seconds left follow the effect's timer; permanent
// effects and item effects show only their icon.
public class EffectIcon : MonoBehaviour
{
    public Image Icon;
    public Image Fill;
    public Text Timer;

    public IEffect effect;

    public void Init(IEffect effect)
    {
        this.effect = effect;
        Icon.sprite = effect.icon;
        UpdateTimer();
    }

    public void Init(ItemEffect effect)
    {
        Icon.sprite = effect.UseEffectDescription && effect.effectBuff != null ? effect.effectBuff.icon : effect.Icon;
        UpdateTimer();
    }

    private void Update()
    {
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        bool timed = effect != null && effect.time > 0f;

        if (Fill)
            Fill.fillAmount = timed ? Mathf.Clamp01(effect.timeReal / effect.time) : 0f;

        if (Timer)
            Timer.text = timed ? Mathf.CeilToInt(effect.timeReal).ToString() : "";
    }
}
