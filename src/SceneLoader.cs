/*
 * Loads a scene in the background behind a loading screen and holds activation until loading is
 * done and one more second has passed. The API variant then also waits for another component to
 * set isSceneReady.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public GameObject loadingScreen;

    public bool isSceneReady;
    
    public void StartLoadingScene(string sceneName)
    {
        StartCoroutine(LoadSceneAsync(sceneName));
    }
    
    IEnumerator LoadSceneAsync(string sceneName)
    {
        loadingScreen.SetActive(true);

        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held back, Unity reports progress only up to 0.9, so reaching that
        // value means the loading step is finished.
        operation.allowSceneActivation = false;

        while (operation.progress < 0.9f)
        {
           
            yield return null; 
        }
        
        yield return new WaitForSeconds(1f);
        operation.allowSceneActivation = true;
    }

    public void StartLoadingSceneAndWaitAPI(string sceneName)
    {
        StartCoroutine(LoadSceneAsyncAndWaitApi(sceneName));
    }

    IEnumerator LoadSceneAsyncAndWaitApi(string sceneName)
    {
        loadingScreen.SetActive(true);

        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;

        while (operation.progress < 0.9f)
        {

            yield return null;
        }

        yield return new WaitForSeconds(1f);
        operation.allowSceneActivation = true;

        while (!isSceneReady)
        {

            yield return null;
        }

        // Reset so that the next call waits for a fresh signal.
        isSceneReady = false;
    }
}
