using Prinelix.Serialization.Json;

/// <summary>
/// A scene component whose saved data loads over several frames. The returned value is a
/// MovementEffects wait (Timing.WaitUntilDone) that the loading coroutine yields.
/// </summary>
public interface IAsyncLoadable
{
    float LoadAsync(JObject data);
}
