using UnityEngine;

public class VariableRoadsideObjectEnabler : MonoBehaviour {
    // the variable objects: one of which will be active at a time
    [Tooltip("One object is active at a time, either in sequence or randomly.")]
    public GameObject[] variableObjects;
    
    // the next object to spawn of the whole group when in the sequence
    private int nextInSequence = 0;

    // if they type is sequence, then the next object in the array is enabled
    public void EnableNextSequence() {
        // The sequence is updated after enabling, so the first call shows index 0.
        EnableNext(nextInSequence);
        
        nextInSequence++;

        if (nextInSequence >= variableObjects.Length) {
            nextInSequence = 0;
        }
    }

    // enables the object at a random index in the array
    // if we're using sequence, enable the next in sequence and set that to update
    public void EnableNextAtRandom(bool updateSequence = false) {
        if (updateSequence) {
            // Jumps to a random position in the sequence, and the following calls continue on from
            // there.
            nextInSequence = Random.Range(0, variableObjects.Length);
            EnableNextSequence();
        }
        else {
            EnableNext(Random.Range(0, variableObjects.Length));
        }
    }

    public void EnableNext(int index) {
        for (int i = 0; i < variableObjects.Length; i++) {
            // Every other object is disabled, so an index outside the array leaves all of them
            // disabled.
            variableObjects[i].SetActive(i == index);
        }
    }
}
