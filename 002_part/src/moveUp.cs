using UnityEngine;

public class moveUp : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // This is a fixed 0.05 units per frame with no deltaTime, so the speed depends on the
        // frame rate.
        transform.Translate(0, 0.05f, 0);
    }
}
