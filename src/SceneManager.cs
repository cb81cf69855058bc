using UnityEngine;

public class SceneManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// i is a build index in the scene list.
    /// </summary>
    public void GotoScene(int i)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(i);
    }
    public void ExitGame()
    {
        Application.Quit();
    }
}
