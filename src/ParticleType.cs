/// <summary>
/// The racer's particle effects. Sent as an int in the ToggleParticlesMP RPC, so the order matters.
/// </summary>
public enum ParticleType
{
    Boost,
    Collection,
    Grind,
    Hit,
    MidAir,
    PowerGlow,
    Punch,
    GrindCar,
    SwapLanes,
    Land
}
