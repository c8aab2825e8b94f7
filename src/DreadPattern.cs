/// <summary>
/// Dreadnaught attack and animation states. Evade comes first: the boss starts evading, so its first attack set
/// opens with a Slash after timeTilFirstAttack.
/// </summary>
public enum DreadPattern
{
    Evade,
    Slash,
    Barrage,
    Carve,
    Stab,
    Rush,
    RushSetup,
    RushStab,
    Brake,
    Finisher,
    BrokeShield,
    Dead,
    Finale
}
