/*
 * On-screen floating joystick driven by raw touches. A touch that begins in the allowed zone
 * becomes the drag finger and moves the joystick container to the touch point. Later moves turn
 * the finger position into a direction clamped to unit length, offset the knob and send the
 * normalized direction to the current game's input manager. Lifting the finger puts the container
 * back and clears the direction. BeginFire and EndFire forward boost start and stop with the last
 * direction.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public RectTransform jsContainer, joystick;
    public Vector3 inputDirection;
    /// <summary>
    /// Sent along with every move. Only onFireTouch changes it here.
    /// </summary>
    public bool fire = false;
    private int fireFingerId;

    private bool inDrag = false;
    /// <summary>
    /// -1 means no finger is dragging.
    /// </summary>
    private int dragFingerId = -1;
    /// <summary>
    /// The container's resting position, taken in Start and restored at the end of each drag.
    /// </summary>
    private Vector2 positionSave;
    private RectTransform canvas;

    private void Start()
    {
        positionSave = jsContainer.anchoredPosition;  
        canvas = GetComponent<RectTransform>();
    }


    void Update()
    {
        Touch[] touches = Input.touches;
        if (touches == null || touches.Length <= 0)
        {
            return;
        }
        for (int i = 0; i < touches.Length; i++)
        {
            //joystick
            if (touches[i].fingerId != dragFingerId)
            {
                if (inDrag)
                {
                    continue;
                }
                if (!touches[i].phase.Equals(TouchPhase.Began))
                {
                    continue;
                }
            }
            
            onDragTouch(touches[i]);
        }
    }

    public void BeginFire(){
        Next.Game.Game.currentGame.inputManager.OnBeginBoost(inputDirection.x,inputDirection.y);
    }

    public void EndFire(){
        Next.Game.Game.currentGame.inputManager.OnEndBoost(inputDirection.x,inputDirection.y);
    }


    /// <summary>
    /// Records the firing finger and starts or ends a boost on Began and on Ended or Canceled;
    /// other phases do nothing.
    /// </summary>
    void onFireTouch(Touch touch)
    {
        if (touch.phase.Equals(TouchPhase.Began))
        {
            fireFingerId = touch.fingerId;
            fire = true;
            Next.Game.Game.currentGame.inputManager.OnBeginBoost(inputDirection.x,inputDirection.y);
        }
        else if (touch.phase.Equals(TouchPhase.Ended) || touch.phase.Equals(TouchPhase.Canceled))
        {
            fireFingerId = 0;
            fire = false;
            Next.Game.Game.currentGame.inputManager.OnEndBoost(inputDirection.x,inputDirection.y);
        }
    }

    void onDragTouch(Touch touch)
    {
        if (touch.phase.Equals(TouchPhase.Began))
        {
            beginDrag(touch);
        }
        else if (touch.phase.Equals(TouchPhase.Moved))
        {
            drag(touch);
        }
        else if (touch.phase.Equals(TouchPhase.Canceled) || touch.phase.Equals(TouchPhase.Ended))
        {
            endDrag(touch);
        }
    }

    void beginDrag(Touch touch)
    {
        Debug.Log("beginDrag");
        Vector2 pos = Vector2.zero;
        // The canvas here is this object's own rect, so pos and rect.rect.width are in the same
        // local space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, touch.position, Camera.main, out pos);
        RectTransform rect = gameObject.GetComponent<RectTransform>();

        Debug.LogFormat("position.x:{0}, width:{1} ", pos.x, rect.rect.width);
        // The x coordinate is measured from the rect's pivot. With a width of 1600, a touch must
        // land at local x below 400 to start a drag.
        if (pos.x < rect.rect.width / 4)
        {
            Debug.Log("beginDrag true");
            dragFingerId = touch.fingerId;
            inDrag = true;
            jsContainer.localPosition = pos;
        }
    }

    void drag(Touch touch)
    {
        Debug.Log("drag");
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(jsContainer, touch.position, Camera.main, out pos);
        // Dividing by the container size and doubling puts a point half a container away from the
        // pivot at 1. For a 200×200 container, local (50, 0) gives (0.5, 0).
        pos.x = (pos.x / jsContainer.sizeDelta.x);
        pos.y = (pos.y / jsContainer.sizeDelta.y);

        float x = pos.x * 2;
        float y = pos.y * 2;

        inputDirection = new Vector3(x, y, 0);
        // Longer vectors are clamped to length 1, so local (150, 150) gives about (0.707, 0.707).
        inputDirection = (inputDirection.magnitude > 1) ? inputDirection.normalized : inputDirection;
        // The knob moves at most a third of the container size; a direction of 0.5 on a 200-wide
        // container puts it 33.3 across.
        joystick.anchoredPosition = new Vector3(inputDirection.x * (jsContainer.sizeDelta.x / 3), inputDirection.y * (jsContainer.sizeDelta.y) / 3);

        // The input manager receives only the direction, because normalizing drops how far the
        // stick is pushed.
        var dir = inputDirection.normalized;
        Next.Game.Game.currentGame.inputManager.OnJotstickMove(dir.x, dir.y, fire);
    }

    /// <summary>
    /// Does the same mapping as drag, but takes a raw screen position.
    /// </summary>
    void calcPos(Vector3 inputPos)
    {
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(jsContainer, inputPos, Camera.main, out pos);
        pos.x = (pos.x / jsContainer.sizeDelta.x);
        pos.y = (pos.y / jsContainer.sizeDelta.y);

        float x = pos.x * 2;
        float y = pos.y * 2;

        inputDirection = new Vector3(x, y, 0);
        inputDirection = (inputDirection.magnitude > 1) ? inputDirection.normalized : inputDirection;
        joystick.anchoredPosition = new Vector3(inputDirection.x * (jsContainer.sizeDelta.x / 3), inputDirection.y * (jsContainer.sizeDelta.y) / 3);

        var dir = inputDirection.normalized;
        Next.Game.Game.currentGame.inputManager.OnJotstickMove(dir.x, dir.y, fire);
    }

    void endDrag(Touch touch)
    {
        Debug.Log("enddrag");
        // Only the container moves back to its saved spot; the knob is recentred below.
        jsContainer.GetComponent<RectTransform>().anchoredPosition = positionSave;
        inDrag = false;
        dragFingerId = -1;
        inputDirection = Vector3.zero;
        joystick.anchoredPosition = Vector3.zero;
    }
}
