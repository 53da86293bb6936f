using UnityEngine;

public class ElevatorTargetFollower : MonoBehaviour
{
    public Transform targetPos;
    public float smoothTime = 1.0f;
    public Vector3 velocity = Vector3.zero;
    public float speed;
    public float GroundY;
    public float Level2Y = 4.15f;
    public float Level3Y = 8.3f;

    // Start is called before the first frame update
    void Start()
    {
        velocity = new Vector3(0,0,0);
    }

    // Update is called once per frame
    void Update()
    {
        ElevatorVelocity();
    }

    void ElevatorVelocity()
    {
        // Approximately allows a tiny tolerance. Once the car is that close, velocity reads
        // exactly zero, and other scripts wait for that zero.
        if (Mathf.Approximately(targetPos.position.y, this.transform.position.y))
        {
            velocity = new Vector3(0,0,0);
            return;
        }
        // SmoothDamp eases every axis toward the target over roughly smoothTime seconds, at no
        // more than speed units a second.
        this.transform.position = Vector3.SmoothDamp(this.transform.position, targetPos.position, ref velocity, smoothTime, speed);
    }
    
}
