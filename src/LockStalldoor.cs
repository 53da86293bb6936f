/*
 * Toggles a stall door latch on each interaction. The first call marks the door closed and
 * latched, plays the sound and sets Latch false. A later call, while latched, marks the door open
 * and sets Latch true. isLatched stays true once set.
 */
using UnityEngine;

public class LockStalldoor : MonoBehaviour
{
    public Animator latchAnimator;
    public AudioSource latchSound;
    public bool isLatched;
    public bool doorIsCLosed;
    public bool doorIsLocked;
    // Start is called before the first frame update
    void Start()
    {
        doorIsCLosed = false;
        isLatched = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayAnimation()
    {
        if (!doorIsCLosed)
        {
            doorIsCLosed = true;
            latchSound.Play();
            latchAnimator.SetBool( "Latch", false );
            isLatched = true;
        } else if (isLatched)
        {
            doorIsCLosed = false;
            latchSound.Play();
            latchAnimator.SetBool( "Latch", true );
        }
    }
}
