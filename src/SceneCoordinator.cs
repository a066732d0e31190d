using Davinci.Unity.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renlenia
{
    /// <summary>
    /// シーン遷移を受け持つ (シーンをまたいで生き残る)
    /// </summary>
    public class SceneCoordinator : UniqueComponent<SceneCoordinator>
    {
        public const string Title_Scene = "Title";

        public void changeScene(string scene, string transition)
        {
            // The transition is art: it is shown only when the host has that prefab.
            var transitionPrefab = transition == null ? null : Resources.Load<GameObject>(transition);
            if (transitionPrefab != null)
            {
                Instantiate(transitionPrefab, transform);
            }

            SceneManager.LoadScene(scene);
        }

        public void toTitle()
        {
            changeScene(Title_Scene, null);
        }
    }
}
