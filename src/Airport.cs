/*
 * Parks a placeholder car at each parking spot and hands out a real car instance in place of one
 * on request. Fill loads the two prefab sets from Resources once, spawns a random placeholder at
 * each spot, and records that prefab's index in prefabsMap, keeping cars and prefabsMap aligned by
 * index. GetRandomCar refills when empty, picks one placeholder, instantiates the matching real
 * prefab at its pose and destroys the placeholder.
 */
using System.Collections.Generic;
using UnityEngine;

public class Airport : MonoBehaviour
{
    [Header("Триггеры")]
    public GameObject planeSpawn;
    public GameObject runwayEdge;
    public GameObject landZone;

    [Header("Место для стрелки-вэйпоинта")]
    public Transform arrowPlaceLanding;
    public Transform arrowPlaceCarParking;

    [Header("Автостоянки")]
    [SerializeField]
    private Transform[] carPlaces;
    public GameObject carDestination;


    /// <summary>
    /// Static, so they are loaded once and shared by all airports. Pairing assumes the same index
    /// means the same car in both folders.
    /// </summary>
    private static GameObject[] carPrefabs;
    private static GameObject[] dummyCarsPrefabs;

    private List<GameObject> cars;
    private List<int> prefabsMap;

    public string Name = "Unnamed airport";

    private void Awake()
    {
        cars = new List<GameObject>();
        prefabsMap = new List<int>();
    }

    private void Fill()
    {
        Empty();

        if (carPlaces.Length < 1)
        {
            Debug.LogError("Не заданы места спавна автомобилей!", gameObject);
            return;
        }

        if (carPrefabs == null)
        {
            carPrefabs = Resources.LoadAll<GameObject>("Cars");

            if (carPrefabs.Length < 1)
            {
                Debug.LogError("В папке \"Resources/Cars\" должны быть префабы автомобилей. Их там нет!");
                return;
            }
        }

        if (dummyCarsPrefabs == null)
        {
            dummyCarsPrefabs = Resources.LoadAll<GameObject>("CarsDummy");

            if (dummyCarsPrefabs.Length < 1)
            {
                Debug.LogError("В папке \"Resources/CarsDummy\" должны быть префабы автомобилей-болванок. Их там нет!");
                return;
            }
        }

        // Debug.Break pauses the editor, but Fill still goes on.
        if(carPrefabs.Length != dummyCarsPrefabs.Length)
        {
            Debug.LogError("Разное количество болванок и префабов RCC машин!");
            Debug.Break();
        }

        GameObject car = null;
        for (var i = 0; i < carPlaces.Length; i++)
        {
            var index = Random.Range(0, dummyCarsPrefabs.Length);
            car = Instantiate(dummyCarsPrefabs[index], carPlaces[i].position, carPlaces[i].rotation);
            car.transform.SetParent(transform);
            cars.Add(car);
            prefabsMap.Add(index);
        }
    }

    private void Empty()
    {
        if (cars != null && prefabsMap != null)
        {
            foreach (var car in cars)
            {
                Destroy(car);
            }

            cars.Clear();
            prefabsMap.Clear();
        }
    }

    public GameObject GetRandomCar()
    {
        if (cars.Count < 1)
        {
            Fill();
        }

        var index = Random.Range(0, cars.Count);
        // For example, with three cars and index 1, the real prefab prefabsMap[1] spawns at
        // cars[1]'s position and rotation.
        var car = Instantiate(carPrefabs[prefabsMap[index]], cars[index].transform.position, cars[index].transform.rotation);

        // Deactivated first because Destroy only takes effect later in the frame.
        cars[index].SetActive(false);
        Destroy(cars[index]);

        cars.RemoveAt(index);
        prefabsMap.RemoveAt(index);

        return car;
    }
}
