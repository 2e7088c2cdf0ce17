using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Covers the screen while the next scene in build order loads.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Activates itself first, since a coroutine cannot start on an inactive object.
    /// </summary>
    public void ShowAndLoadNext()
    {
        gameObject.SetActive(true);
        StartCoroutine(LoadNextSceneRoutine());
    }

    private IEnumerator LoadNextSceneRoutine()
    {
        yield return SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
