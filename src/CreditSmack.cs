/*
 * Reports this credit's destruction to RoadsideCreditsPlacer only once, ignoring later calls.
 */
using UnityEngine;

public class CreditSmack : MonoBehaviour
{
    bool smacked = false;

    public void Smacked()
    {
        if (smacked)
            return;
        RoadsideCreditsPlacer.DestroyedCredit();
        smacked = true;
    }
}
