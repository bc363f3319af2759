/*
 * Sets the static Inited flag when Start runs and loads scenes by name through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BansheeGz.BGSpline.Example
{
    public class BGTestMainMenu : MonoBehaviour
    {
        public static bool Inited;

        void Start()
        {
            Inited = true;
        }

        public void LoadSceneByName(string scene)
        {
            SceneManager.LoadScene(scene);
        }
    }

}
