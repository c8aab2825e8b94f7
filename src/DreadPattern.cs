/// <summary>
/// Dreadnaught attack and animation states.
/// </summary>
public enum DreadPattern
{
    Slash,
    Barrage,
    Carve,
    Stab,
    Rush,
    RushSetup,
    RushStab,
    Brake,
    Finisher,
    Evade,
    BrokeShield,
    Dead,
    Finale
}
