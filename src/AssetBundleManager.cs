using System;
using UniRx;
using UnityEngine;
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// アセットの読み込み: an asset is looked up as "category/assetId" among the engine's resources.
    /// </summary>
    public class AssetBundleManager : UniqueComponent<AssetBundleManager>
    {
        public IObservable<T> load<T>(string assetId, string category) where T : UnityEngine.Object
        {
            T asset = Resources.Load<T>(category + "/" + assetId);
            return asset != null
                ? Observable.Return(asset)
                : Observable.Throw<T>(new InvalidOperationException("asset not found: " + category + "/" + assetId));
        }
    }
}
