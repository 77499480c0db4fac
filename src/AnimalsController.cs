/*
 * Spawns animated animals along predefined ways and keeps them coming back. On Start, when the
 * game settings enable the animal system, every animal kind in the database gets one spawn per
 * way, up to its on-scene limit. Each spawn waits first for the database delay and then for the
 * kind's own delay. A spawned animal's prefab is loaded from an asset bundle, placed at its way's
 * start, and wired so that its removal schedules a new spawn on the same way. The _isDestroy flag
 * stops pending delayed spawns once the controller is destroyed.
 */
using UnityEngine;

/// <summary>
/// Контроллер, который спаниит животных на сцене.
/// </summary>
public class AnimalsController : MonoBehaviour
{
    /// <summary>
    /// Описания всех видов животных и интервал спана для них
    /// </summary>
    public AnimalsDataBase animalsdataBase;
    private bool _isDestroy;
    private int _animalsCount;

    private void Start()
    {
        SpamAnimals();
    }

    /// <summary>
    /// Спаниит каждое животное на сцене с рандомным интервалом
    /// </summary>
    public void SpamAnimals()
    {
        GameSettings config = ResourceManager.GetGameSettings();
        if (config != null && config.activateAnimalsSystem)
            SpawnAnimalsWithDelay();
    }

    private void OnDestroy()
    {
        _isDestroy = true;
    }
   
    // Спан животного, когда любая анимация животного заканчивается
    private void RemoveAnimalFromScene(BaseAnimalAI animalAI)
    {
        // animalType cast to int is used as the index into animalsdataBase.animals, so the enum
        // values must match the database order.
        SpawnAnimalWithDelay((int)animalAI.animalType, animalAI.currentAnimalWay);
    }

    // Спан животного
    private void SpawnAnimalInScene(AnimalData data, int currentAnimalWay)
    {
        if (_isDestroy)
            return;

        GameObject animalGO;
        // Uses the existing bundle loader or creates one. If the asset is missing, this way's
        // spawn cycle ends, because nothing reschedules it.
        if (MonoSingleton<AssetBundlesLoader>.HasInstance)
        {
            animalGO = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("location_all", data.animalName);
        }
        else
        {
            animalGO = MonoSingleton<AssetBundlesLoader>.CreateInstance().GetBundleAssetByName<GameObject>("location_all", data.animalName);
        }

        if (animalGO == null)
            return;

        InstantiateAnimalAndSet(animalGO, data, currentAnimalWay);
    }

    private void InstantiateAnimalAndSet(GameObject animalGo, AnimalData data, int currentAnimalWay)
    {
        var go = Instantiate(animalGo);
        go.name = data.animalName;
        go.transform.position = data.ways[currentAnimalWay].startPoint;
        var birdMovement = go.GetComponentInChildren<BirdMovement>();
        birdMovement.endPoint = data.ways[currentAnimalWay].endPoint;
        birdMovement.track = data.track;
        
        var birdMovementAI = go.GetComponentInChildren<BirdMovementAI>();
        birdMovementAI.animalName = data.animalName;
        birdMovementAI.currentAnimalWay = currentAnimalWay;
        // BehaviourMotion gets each movement type repeated weight times. Weights 3 and 1 give four
        // entries, three of them the first type.
        for (int i = 0; i < data.movementSettings.Count; i++)
        {
            var type = (int)data.movementSettings[i].type;
            for (int j = 0; j < data.movementSettings[i].weight; j++)
            {
                birdMovementAI.BehaviourMotion.Add(type);
            }
        }
        birdMovementAI.OnRemoveAnimal += RemoveAnimalFromScene;
        birdMovementAI.activateMovementAI = data.activateAI;
    }

    // Спаниит набор животных с задержкой
    private void SpawnAnimalWithDelay(int animalType, int currentAnimalWay)
    {
        if (_isDestroy)
            return;

        var data = animalsdataBase.animals[animalType];
        InvokeHelper.Invoke(() =>
        {
            SpawnAnimalInScene(data, currentAnimalWay);
        }, data.delay.GetRandom());
    }

    // Спан каждого животного на сцене с заданным интервалом
    private void SpawnAnimalsWithDelay()
    {
        if (_isDestroy)
            return;

        //спаним каждое животное на сцене

        var animals = animalsdataBase.animals;
        for (var i = 0; i < animals.Length; i++)
        {
            // Copies of i and j are captured because lambdas in a for loop share the loop
            // variable, which would hold its final value by the time the delayed calls run.
            int type = 0;
            type = i;
            // count is the smaller of ways.Count and maxCountOnScene. For example, 7 ways with a
            // limit of 5 spawn only on ways 0 to 4.
            var count = animals[i].ways.Count > animals[i].maxCountOnScene ? animals[i].maxCountOnScene : animals[i].ways.Count;
            for (var j = 0; j < count; j++)
            {
                int currentValue = 0;
                currentValue = j;
                //задержки между спанами животных
                InvokeHelper.Invoke(() =>
                {
                    SpawnAnimalWithDelay(type, currentValue);
                }, animalsdataBase.delay.GetRandom());
            }
        }
    }
}
