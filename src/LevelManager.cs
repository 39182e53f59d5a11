/*
 * Loads a scene by name through SceneManager when loadLevel is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelManager : MonoBehaviour
{

    private void Start()
    {

    }


    private void Update()
    {
        
    }

    public void loadLevel(string level)
    {
        SceneManager.LoadScene(level);
    }
}
