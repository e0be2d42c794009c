/*
 * Game-over buttons that quit the application or retry by reloading the current scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class GameOverUI : MonoBehaviour {

    public void Quit() {

        Application.Quit();
    }

    public void Retry() {

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
