/*
 * Plays the attached AudioSource while the button is held and stops it when the pointer is
 * released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Horn : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        GetComponent<AudioSource>().Play();
    }

    public void OnPointerUp(PointerEventData data)
    {
        GetComponent<AudioSource>().Stop();
    }
    
}
