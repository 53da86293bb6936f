/*
 * Shows or hides one target; IsShowing is false whenever any parent is inactive.
 */
using UnityEngine;

public class ObjectShower : MonoBehaviour
{
    public GameObject GameObjectShow;
    public bool IsShowing { get => GameObjectShow.activeInHierarchy; }

    public void Show(bool show)
    {
        GameObjectShow.SetActive(show);
    }
}
