using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    public static LoadingScene instance;

    public void Awake()
    {
        instance = this;
    }

    // Shows the loading scene, then loads the scene in place of the current one.
    public void LoadScene(string scene, string loadingScene)
    {
        SceneManager.LoadScene(loadingScene);
        SceneManager.LoadScene(scene);
    }
}
