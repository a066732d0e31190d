using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Davinci.Unity.Utils;

namespace Renlenia.Helper
{
    public static class EtcHelper
    {
        /// <summary>
        /// Shows NowLoading when the call starts and hides it when its reply (or error) arrives.
        /// </summary>
        public static IObservable<T> ProcessWaiting<T>(Func<IObservable<T>> process)
        {
            return System.Reactive.Linq.Observable.Defer(() =>
                {
                    UniqueComponent<NowLoading>.Instance.show();
                    return process();
                })
                .Do(_ => UniqueComponent<NowLoading>.Instance.hide(), _ => UniqueComponent<NowLoading>.Instance.hide());
        }

        /// <summary>
        /// A list row: a child object of the root, named by its item, with its text.
        /// </summary>
        public static GameObject addNode(GameObject root, string name, string text)
        {
            var node = new GameObject(name);
            node.transform.SetParent(root.transform);
            if (text != null)
            {
                node.AddComponent<Text>().text = text;
            }
            return node;
        }

        public static void destroyAllChildsForNodeRoot(GameObject nodeRoot)
        {
            for (int i = nodeRoot.transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(nodeRoot.transform.GetChild(i).gameObject);
            }
        }
    }
}
