/*
 * Loads whichever scene has the given build-settings index.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoadLvl : MonoBehaviour {

    public void LoadByIndex(int sceneIndex) {

        SceneManager.LoadScene(sceneIndex);
    }

    
}
