/*
 * Holds an on/off active flag, set by ChangeActive and cleared by CancelActive.
 */
using UnityEngine;

public class ShotBall : MonoBehaviour
{
    public bool isActive { get; private set; }

    public void ChangeActive()
    {
        isActive = true;
    }

    public void CancelActive()
    {
        isActive = false;
    }
}
