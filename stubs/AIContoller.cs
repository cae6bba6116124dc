// Stand-in for the traffic package's manager: it spawns no traffic, and only holds the player and the
// counts of the cars and pedestrians that the scene carries.
using UnityEngine;

public class AIContoller : MonoBehaviour
{
    public static AIContoller manager;
    public Transform player;
    public int currentVehicles;
    public int currentHumans;

    void Awake()
    {
        manager = this;
    }
}
