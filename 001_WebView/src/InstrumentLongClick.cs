/*
 * Detects a press held for two seconds on an instrument element and then opens that instrument's
 * details in PercussionLibraryController, using a per-frame coroutine started on pointer down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InstrumentLongClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private PercussionLibraryController percussionLibraryController;


    float startTime;
    float endTime;
    bool longPress = false;
    bool isPointerUp = false;
    
    [SerializeField]
    private int instrumentId;

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        startTime = Time.time;
        longPress = false;
        isPointerUp = false;
        // Each press resets both flags and starts its own polling coroutine.
        StartCoroutine(LongPressCounter());

    }
    public void OnPointerUp(PointerEventData pointerEventData)
    {
        isPointerUp = true;
    }
    System.Collections.IEnumerator LongPressCounter()
    {
        while (longPress == false)
        {
            endTime = Time.time;
            // Fires once 2 seconds have passed with no release seen. Setting longPress ends the
            // loop after this frame.
            if ((endTime - startTime >= 2) && (isPointerUp == false))
            {
                longPress = true;
                //Manage Long Click Press  
                percussionLibraryController.InstrumentInfo(instrumentId);
            }
            yield return null;
        }
    }
}
