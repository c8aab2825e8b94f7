/*
 * Each frame activates only the object matching the saved bike type and deactivates the other
 * four; a type matching none of them hides all five.
 */
using UnityEngine;

public class ShowByBikeType : MonoBehaviour
{
    public GameObject forShima;
    public GameObject forCore;
    public GameObject forCyborg;
    public GameObject forScarab;
    public GameObject forSpartan;

    // Update is called once per frame
    void Update()
    {
        forShima.SetActive(DataManager.saveData.bikeType == BikeType.Shima);
        forCore.SetActive(DataManager.saveData.bikeType == BikeType.CoreAI);
        forCyborg.SetActive(DataManager.saveData.bikeType == BikeType.Cyborg);
        forScarab.SetActive(DataManager.saveData.bikeType == BikeType.Scarab);
        forSpartan.SetActive(DataManager.saveData.bikeType == BikeType.Spartan);
    }
}
