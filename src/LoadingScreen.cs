/*
 * Plays the startup sequence: shows the logo, waits logoDelay seconds, hides the logo, waits
 * titleDelay seconds, brings in every title screen element and then starts loading MainScene
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] float logoDelay;
    [SerializeField] float titleDelay;
    [SerializeField] float editorLoadDelay;
    [SerializeField] UITransition logo;
    [SerializeField] UITransition[] titleScreen;

    void Start()
    {
        logo.SetIn(true);
        StartCoroutine(LoadMainScene());
    }

    IEnumerator LoadMainScene()
    {        
        yield return new WaitForSeconds(logoDelay);
        
        logo.SetIn(false);

        yield return new WaitForSeconds(titleDelay);
        
        foreach(UITransition obj in titleScreen)
            obj.SetIn(true);
        
        // The returned load operation is not awaited, so the title transitions keep playing while
        // the scene loads.
        SceneManager.LoadSceneAsync("MainScene");
    }
}
