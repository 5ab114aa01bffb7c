/// <summary>
/// Single-method contract whose implementer receives an AudioManager.ListenerInfo in PlayAudio.
/// </summary>
public interface IAudibleManager
{
    void PlayAudio(AudioManager.ListenerInfo listenerInfo);
}
