using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// フェーズ生成用地点情報クラス
    /// </summary>
    public class PhaseGeneratePoint : WaitingPoint
    {
        /// <summary>
        /// 生成対象になるフェーズ
        /// </summary>
        [SerializeField]
        public PhasingPoint GeneratePhase;

        /// <summary>
        /// 破棄フェーズ
        /// </summary>
        [SerializeField]
        public PhasingPoint DestroyPhase;

        /// <summary>
        /// 必ず倒さなければならないかどうか
        /// </summary>
        [SerializeField]
        public bool IsRequireKill;

        ///<summary>
        ///グループを構成するカテゴリ名
        ///</summary>
        [SerializeField]
        public string ZombieGroupCategory;
    }
}
