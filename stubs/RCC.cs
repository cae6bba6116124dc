// Stand-in for the car-controller package that drives the bus: its driving physics are not rebuilt.
// It records the chosen mobile control and the bus's gear state.
using System.Collections;
using UnityEngine;

public static class RCC
{
    public static RCC_Settings.MobileController mobileController;

    public static void SetMobileController(RCC_Settings.MobileController controller)
    {
        mobileController = controller;
    }
}

public class RCC_Settings
{
    public enum MobileController
    {
        TouchScreen,
        SteeringWheel
    }
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool NGear;
    public bool semiAutomaticGear;
    public int currentGear;

    IEnumerator ChangeGear(int gear)
    {
        currentGear = gear;
        yield break;
    }
}
