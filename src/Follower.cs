using UnityEngine;

public class Follower : MonoBehaviour
{
    public Transform eyeTarget;
    // Update is called once per frame
    void Update()
    {
        // Turns this object's forward axis toward eyeTarget every frame.
        this.transform.LookAt(eyeTarget);
    }
}
