using System;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Loads the levels (0 main menu, 1 intro, 2 game, 3 map editor). With a save, the new level's
/// scene components get their saved data, found under their type name (the key SaveManager writes
/// them under). IsLoading is true from the call until the level is ready, and while any other
/// loader (a zone loader) runs; objects check it to tell a load from a fresh start.
/// </summary>
public static class LevelLoader
{
    /// <summary>
    /// The level load's own queues; it is the CurrentLoader whenever no other loader runs.
    /// </summary>
    private class Loader : ILoader
    {
        private readonly List<Action> _deferredLoading = new List<Action>();
        private readonly List<Action> _postLoading = new List<Action>();
        public IList<Action> DeferredLoading { get { return _deferredLoading; } }
        public IList<Action> PostLoading { get { return _postLoading; } }
        public bool IsLoading { get; set; }
    }

    private static readonly Loader _levelLoader = new Loader();
    private static ILoader _currentLoader = _levelLoader;

    public static ILoader CurrentLoader
    {
        get { return _currentLoader; }
        set { _currentLoader = value; }
    }

    public static bool IsLoading
    {
        get { return _levelLoader.IsLoading || _currentLoader.IsLoading; }
    }

    /// <summary>
    /// A new game (NEW_GAME or RESUME_GAME without a save) moves on to IN_GAME_STATE_WAITING, a
    /// loaded save to IN_GAME_STATE_PLAYING, once the level's Start methods have seen the first
    /// state. onLoaded runs when the level is ready.
    /// </summary>
    public static void LoadLevel(int level, JObject save, Action onLoaded)
    {
        _levelLoader.IsLoading = true;
        Timing.RunCoroutine(LoadLevel_Sequence(level, save, onLoaded));
    }

    private static IEnumerator<float> LoadLevel_Sequence(int level, JObject save, Action onLoaded)
    {
        SceneManager.LoadScene(level);

        // The level is built at the end of this frame, and its Start methods run at the beginning
        // of the next, before this resumes.
        yield return 0f;

        if (Game.State == GameState.NEW_GAME || Game.State == GameState.RESUME_GAME)
        {
            Game.State = save ? GameState.IN_GAME_STATE_PLAYING : GameState.IN_GAME_STATE_WAITING;
        }

        if (save)
        {
            var asyncLoads = new List<KeyValuePair<IAsyncLoadable, JObject>>();

            // The clock and calendar first: the items that others load measure their age by them.
            foreach (MonoBehaviour component in Object.FindObjectsOfType<MonoBehaviour>().OrderBy(c => c is GameTime || c is GameCalendar ? 0 : 1))
            {
                // Saved prefabs are restored by their zone, not by type name.
                if (component is ISaveablePrefab)
                    continue;

                JObject data = save.GetField(component.GetType().Name);
                if (!data)
                    continue;

                if (component is IAsyncLoadable)
                    asyncLoads.Add(new KeyValuePair<IAsyncLoadable, JObject>((IAsyncLoadable)component, data));
                else if (component is ISaveable)
                    SavingUtilities.Load((ISaveable)component, data);
            }

            foreach (var asyncLoad in asyncLoads)
            {
                yield return asyncLoad.Key.LoadAsync(asyncLoad.Value);
            }
        }

        // Objects created by the loads queued their relinking here.
        Run(_levelLoader.DeferredLoading);
        Run(_levelLoader.PostLoading);

        // A resumed game keeps the clock paused (InitializeScene) until its save is in.
        if (save)
        {
            Singleton<GameTime>.Instance.Paused = false;
        }

        _levelLoader.IsLoading = false;

        if (onLoaded != null)
        {
            onLoaded();
        }
    }

    /// <summary>
    /// Runs the actions, then clears the list for the next load.
    /// </summary>
    private static void Run(IList<Action> actions)
    {
        foreach (var action in actions)
        {
            action();
        }

        actions.Clear();
    }
}
