/*
 * Turns the launch reply's AssetBundle list into an array of AssetBundleParam, each wrapping one
 * entry's dictionary and reading its fields from it on demand.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Davinci.Extensions;

namespace Renlenia
{
    public class LaunchResponse : Davinci.Unity.Network.SuccessResponse
    {
        public class AssetBundleParam
        {
            public AssetBundleParam()
            {

            }
            public Dictionary<string, object> Data { private get; set; }
            public long Id { get { return (long)(Data["Id"]); } }    //ベースアセットバンドルのID
            public string Name { get { return (string)(Data["Name"]); } }    //ベースアセットバンドルの名前
            /// <summary>
            /// The hash is parsed from the stored string on every access, not once at construction.
            /// </summary>
            public Hash128 Hash { get { return Hash128.Parse((string)(Data["Hash"])); } }    //ベースアセットバンドルのハッシュ値
            /// <summary>
            /// The value is boxed as long, so it is unboxed as long and then narrowed to uint.
            /// </summary>
            public uint CRC { get { return (uint)(long)(Data["CRC"]); } }   //ベースアセットバンドルのCRC値
            public string Category { get { return (string)(Data["Category"]); } }   //ベースアセットバンドルのカテゴリ
        }
        public LaunchResponse(WWW www) : base(www)
        {
            // Each list item is cast to a dictionary; an item of another type throws
            // InvalidCastException here in the constructor.
            AssetBundle = Result.ToList("AssetBundle")
                .Select(x => new AssetBundleParam() { Data = (Dictionary<string, object>)x })
                .ToArray();
        }

        public AssetBundleParam[] AssetBundle { get; set; } //アセットバンドル
    }
}
