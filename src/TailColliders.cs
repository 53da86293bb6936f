/*
 * CollidersOff turns off the first CapsuleCollider found on this object or its children for 3
 * seconds of scaled time. It only acts while the player Animator has Jump or FreeFall set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TailColliders : MonoBehaviour
{
    public Animator _player;
    private bool coroutineRunning;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
    public void CollidersOff()
    {
        if (_player.GetBool("Jump") || _player.GetBool("FreeFall"))
        {
            // Ignores calls during the 3 s window, so only one re-enable timer is ever pending;
            // Delay clears the flag when it finishes.
            if(coroutineRunning == false)
            {
                coroutineRunning = true;
                gameObject.GetComponentInChildren<CapsuleCollider>().enabled = false;
                StartCoroutine(Delay(3f));
            }  
        }
    }
    private IEnumerator Delay(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.GetComponentInChildren<CapsuleCollider>().enabled = true;
        coroutineRunning = false;
    }
}
