/*
 * Loads a scene from a string index on Start ("1" here). If the string can't be parsed, the error
 * is logged, async stays null and the coroutine just ends after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SYLANIX_Test : MonoBehaviour
{
    AsyncOperation async;

    void Start()
    {
        EnterGame("1");
    }

    public void EnterGame(string _sceneID)
    {
        StartCoroutine(loading(_sceneID));
    }

    IEnumerator loading(string _sceneID)
    {
        try
        {
            async = SceneManager.LoadSceneAsync(int.Parse(_sceneID));
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }

        yield return async;
    }
}
