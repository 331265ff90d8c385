/*
 * On Start, spawns one fruit from the prefab at the given position and rotation and attaches it,
 * unless a level is loading.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Utilities;

public class FruitSpawner : MonoBehaviour
{

    [SerializeField]
    private GameObject _fruitPrefab;

    [SerializeField]
    private Transform _fruitPosition;

    private void Start()
    {
        if (LevelLoader.IsLoading)
        {
            //don't spawn a fruit if this is happening during a load.
            return;
        }

        GameObject fruit = (GameObject) GameObject.Instantiate(_fruitPrefab, _fruitPosition.position, _fruitPosition.rotation);
        InteractiveObject_FOOD food = fruit.GetComponent<InteractiveObject_FOOD>();
        // The prefab needs an InteractiveObject_FOOD component, otherwise food is null here.
        food.Attach(true);
    }
}
