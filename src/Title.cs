using System;
using Davinci.Unity;
using Davinci.Unity.Utils;
using UniRx;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// タイトル: logs the player in, keeps the reply in gv and opens the main menu.
    /// </summary>
    public class Title : MyMonoBehaviour
    {
        private const string Next_Scene = "MainMenu";

        /// <summary>
        /// A failed login shows the error and stays on the title.
        /// </summary>
        private void Start()
        {
            WebAPI.login(Social.localUser.id)
                .Subscribe(response =>
                    {
                        UniqueComponent<gv>.Instance.setLogin(response);
                        SceneCoordinator.Instance.changeScene(Next_Scene, null);
                    },
                    error =>
                    {
                        Debug.Log(error.Message);
                        UniqueComponent<MessageBox>.Instance.confirm("@TEXT_267@", "@TEXT_181@", null);
                    })
                .AddTo(this);
        }
    }
}
