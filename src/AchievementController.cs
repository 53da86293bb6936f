using SavingSystem;
using UnityEngine;

public class AchievementController : MonoBehaviour
{

    int counter;
    // Update is called once per frame
    void Update()
    {
    }
}
