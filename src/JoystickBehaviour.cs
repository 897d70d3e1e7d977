/*
 * Fixed joystick driven by EventSystem pointer events on its own rect. Pointer down and every drag
 * event map the pointer position to a direction clamped to unit length, move the first child as
 * the knob, and send the normalized direction to the input manager. Pointer up recentres the knob
 * and clears the direction without notifying the input manager. Begin and end drag only log.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class JoystickBehaviour : MonoBehaviour,IDragHandler,IPointerUpHandler,IPointerDownHandler,IBeginDragHandler,IEndDragHandler
{
    private RectTransform jsContainer,joystick;

    public Vector3 inputDirection;
    public bool fire = false;

    private void Start()
    {
        jsContainer = GetComponent<RectTransform>();
        // The knob must be the first child.
        joystick=transform.GetChild(0).GetComponent<RectTransform>();
        inputDirection = Vector3.zero;
    }
    //Drag
    public void OnDrag(PointerEventData ped)
    {
        Debug.Log("onDrag " + ped.pointerId);
        calcPos(ped.position);
    }
    //begin Drag
    public void OnBeginDrag(PointerEventData data)
    {
        Debug.Log("    OnBeginDrag " + data.pointerId);
    }
    //End Drag
    public void OnEndDrag(PointerEventData data)
    {
        Debug.Log("    OnEndDrag " + data.pointerId);
    }
    


    public void OnPointerDown(PointerEventData ped)
    {
        Debug.Log("    OnPointerDown " + ped.pointerId);
        // Reusing OnDrag makes a tap set a direction immediately, without any drag.
        OnDrag(ped);
    }


    public void OnPointerUp(PointerEventData ped)
    {
        inputDirection = Vector3.zero;
        joystick.anchoredPosition = Vector3.zero;
    }

    void calcPos(Vector3 inputPos){
        Vector2 pos=Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(jsContainer, inputPos, Camera.main, out pos);
        // The container is the pointer's reference rect. Half its size from the pivot maps to 1
        // after the doubling below, and longer vectors are clamped to length 1.
        pos.x=(pos.x/ jsContainer.sizeDelta.x);
        pos.y = (pos.y / jsContainer.sizeDelta.y);

        float x = pos.x * 2;
        float y = pos.y * 2;

        inputDirection = new Vector3(x,y,0);
        inputDirection = (inputDirection.magnitude > 1) ? inputDirection.normalized : inputDirection;
        joystick.anchoredPosition = new Vector3(inputDirection.x * (jsContainer.sizeDelta.x / 3), inputDirection.y * (jsContainer.sizeDelta.y) / 3);

        var dir = inputDirection.normalized;
        Next.Game.Game.currentGame.inputManager.OnJotstickMove(dir.x,dir.y,fire);
    }



}
