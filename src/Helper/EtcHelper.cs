using System;
using UniRx;
using UnityEngine;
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

        public static void destroyAllChildsForNodeRoot(GameObject nodeRoot)
        {
            for (int i = nodeRoot.transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(nodeRoot.transform.GetChild(i).gameObject);
            }
        }
    }
}
