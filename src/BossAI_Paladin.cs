// The paladin boss; unlike the other bosses it can still block with its shield.
public class BossAI_Paladin : BossAI
{
}
