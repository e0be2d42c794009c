/*
 * Counts and logs each call on which a 0.25-radius circle at overlappingCheck touches the chosen
 * layers.
 */
using UnityEngine;

public class DeleteIfOverlapping : MonoBehaviour {

    public Transform overlappingCheck;
    public LayerMask whereToCheckForOverlap;
    private float howMannyOverlapping;
    private float groundRadius = 0.25f;


    void UpdateStart() {
        // One or more colliders in the circle add one to the count.
        if (Physics2D.OverlapCircle(overlappingCheck.position, groundRadius, whereToCheckForOverlap)) {
            howMannyOverlapping++;
            Debug.Log(howMannyOverlapping);
        }
    }
}
