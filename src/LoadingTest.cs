/*
 * Waits five seconds after start, then loads the scene named "LoadingScene" in place of the
 * current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingTest : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(ILoadScene());
    }

    IEnumerator ILoadScene()
    {
        yield return new WaitForSeconds(5.0f);
        SceneManager.LoadScene("LoadingScene");
    }

}
