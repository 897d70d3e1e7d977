/*
 * Bobs and rocks the object, one step per frame. It moves up by ySpeed and rotates by rotaZ
 * degrees until the offset counter passes 10, then moves down and rotates back until the counter
 * reaches 0.
 */
using UnityEngine;

public class ImageShake : MonoBehaviour {

    private float yMove;
    private float ySpeed;
    private float rotaZ;
    bool movingDown;

    // Use this for initialization
    void Start () {
        this.yMove = 5f;
        this.ySpeed = 1f;
        this.rotaZ = 1f;
    }
	
	// Update is called once per frame
	void Update () {
        // With the Start values (5, 1, 1), the counter first climbs 5 to 11 and then falls to 0.
        // After that each cycle is 11 frames up and 11 down, so the speed follows the frame rate.
        if (this.yMove <= 10f && !movingDown) {  //up
            this.yMove += this.ySpeed;
            this.transform.localPosition += new Vector3(0f, ySpeed, 0f);
            if (this.yMove > 10f)
            {
               movingDown = true;
            }
            transform.Rotate(new Vector3(0f, 0f, this.rotaZ));
        } else {
            this.yMove -= this.ySpeed;
            this.transform.localPosition -= new Vector3(0f, ySpeed, 0f);
            if(this.yMove <= 0f)
            {
                movingDown = false;
            }
            transform.Rotate(new Vector3(0f, 0f, -this.rotaZ));
        }
	}
}
