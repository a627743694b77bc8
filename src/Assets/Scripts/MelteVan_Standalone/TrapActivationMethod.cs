/// <summary>
/// When a trap is activated (global namespace).
/// </summary>
public enum TrapActivationMethod
{
    LevelStart,
    BlockActivate,
    BecameVisible,
    DragonGrow,
    RemoteActivator
}
