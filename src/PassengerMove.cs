/*
 * Walks one passenger along its own chain of waypoints on the chosen bus, then seats it. After a
 * two second delay, GetData picks WayPoints1, WayPoints2 or WayPoints3 by the object's name and
 * the bus by the 1-based PlayUI.getWhichBus. Update steers the Rigidbody toward each waypoint in
 * turn; past the last one the passenger sits, raises the shared seated count and removes this
 * component.
 */
using UnityEngine;

public class PassengerMove : MonoBehaviour
{
    GamePlay gamePlay;
    public Transform[] wayPoints;
    public float speed;
    /// <summary>
    /// Index of the waypoint being walked to; reaching wayPoints.Length ends the walk.
    /// </summary>
    public int curWaypoint;
    public GameObject[] buses;
    public GameObject wayPointsObject;
    int numberOfWaypoints1, numberOfWaypoints2, numberOfWaypoints3;
    
    void Awake()
    {
        Invoke("GetData",2f);
    }

    void GetData()
    {
        gamePlay = FindObjectOfType<GamePlay>();

        // A name other than Male1, Male2 or Female1 leaves wayPoints as set in the Inspector.
        if (gameObject.name == "Male1")
        {
            wayPointsObject = buses[PlayUI.getWhichBus - 1].transform.Find("WayPoints1").gameObject;
            numberOfWaypoints1 = wayPointsObject.transform.childCount;
            wayPoints = new Transform[numberOfWaypoints1];
            Debug.Log(numberOfWaypoints1);
            for (int i = 0; i < numberOfWaypoints1; i++)
            {
                wayPoints[i] = wayPointsObject.transform.GetChild(i);
            }
        }
        else if (gameObject.name == "Male2")
        {
            wayPointsObject = buses[PlayUI.getWhichBus - 1].transform.Find("WayPoints2").gameObject;
            numberOfWaypoints2 = wayPointsObject.transform.childCount;
            wayPoints = new Transform[numberOfWaypoints2];
            for (int i = 0; i < numberOfWaypoints2; i++)
            {
                wayPoints[i] = wayPointsObject.transform.GetChild(i);
            }
        }
        else if (gameObject.name == "Female1")
        {
            wayPointsObject = buses[PlayUI.getWhichBus - 1].transform.Find("WayPoints3").gameObject;
            numberOfWaypoints3 = wayPointsObject.transform.childCount;
            wayPoints = new Transform[numberOfWaypoints3];
            Debug.Log(numberOfWaypoints3);
            for (int i = 0; i < numberOfWaypoints3; i++)
            {
                wayPoints[i] = wayPointsObject.transform.GetChild(i);
            }
        }
    }

    void Update()
    {
        Vector3 target = Vector3.zero;
        Vector3 moveDirection;
        Vector3 velocity;

        if (curWaypoint < wayPoints.Length) 
        {
            target = wayPoints[curWaypoint].position;
            transform.LookAt(target);
            moveDirection = target - transform.position;
            velocity = GetComponent<Rigidbody>().velocity;

            // Within one unit of the target the passenger moves on to the next waypoint and keeps
            // its current velocity for this frame.
            if (moveDirection.magnitude < 1) 
            {
                curWaypoint++;
                print(curWaypoint);
            }
            else 
            {
                velocity = moveDirection.normalized * speed;
            }
        }
        else
        {
            velocity = Vector3.zero;
            GamePlay.passengersSitCount++;
            Sit();
            // Removing only this component stops Update, so each passenger raises the count once.
            Destroy(this);
        }

        GetComponent<Rigidbody>().velocity = velocity;
    }

    void Sit()
    {
        GetComponent<Animator>().SetBool("Sit", true);
        // curWaypoint equals wayPoints.Length here, so with three waypoints the passenger sits at
        // index 2. Parenting it to the waypoints' parent, which is a child of the bus, keeps it on
        // the bus.
        transform.position = wayPoints[curWaypoint - 1].position;
        transform.rotation = wayPoints[curWaypoint - 1].rotation;
        transform.parent = wayPoints[curWaypoint - 1].parent;
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        if (GamePlay.passengersSitCount == GamePlay.passengersCount)
        {
            gamePlay.ActiveBusControls();
        }
    }
}
