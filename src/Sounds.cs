/// <summary>
/// The racer's sound effects; each value indexes SoundController.sounds.
/// </summary>
public enum Sounds
{
    Moving,
    Jump,
    Land,
    Boost,
    GrindingEnter,
    GrindingLoop,
    GrindingExit,
    Punch1,
    Punch2,
    Punch3,
    PunchKO1,
    PunchKO2,
    CollideBox,
    CollideCar
}
