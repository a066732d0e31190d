/*
 * Holds the settings of one phase in a phase graph: a PhaseType, an entry wait time, a string
 * Param array whose positions mean different things per type, and the Next list of following
 * phases. getNext picks the following phase, asking the GameController singleton for an index or a
 * stored faltered route where the type calls for it. The other getters parse fixed Param positions
 * on demand, so a malformed or too short Param fails only when that getter is called. In the
 * editor, the gizmo methods mark spawn and move points and draw lines to the Move and Turn phases
 * reachable from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Davinci.Unity.Utils;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// フェーズ情報クラス
    /// </summary>
    public class PhasingPoint : Davinci.Unity.MyMonoBehaviour
    {
        /// <summary>
        /// 初期選択肢のインデックスが格納されているパラメータの位置
        /// </summary>
        public const int Route_Default_Index = 4;

        /// <summary>
        /// コンプリートボタンが押されているかどうかによって、決まるルートの数値
        /// </summary>
        public const int Route_Specify_Complete_Item_Index = 5;

        /// <summary>
        /// フェーズ種別
        /// </summary>
        [SerializeField]
        public PhaseType Type;

        /// <summary>
        /// 次フェーズに遷移するまでの待ち時間
        /// </summary>
        [SerializeField]
        public float WaitTime;

        /// <summary>
        /// 各フェーズに必要な情報をリスト形式で格納しておく
        /// </summary>
        [SerializeField]
        public String[] Param;

        /// <summary>
        /// 次のフェーズに遷移するためのフェーズ情報
        /// </summary>
        [SerializeField]
        public List<PhasingPoint> Next;

        /// <summary>
        /// The type checks run in order, so Branch_Route, Check_Boss_HP and Select_Random_Route
        /// never use the faltered route. Every other type returns the stored faltered route if one
        /// is set and faltering happened in this phase, otherwise the first Next entry, or null
        /// when Next is empty.
        /// </summary>
        public GameObject getNext()
        {
            if (Type == PhaseType.Branch_Route)
            {
                var decidedIndex = UniqueComponent<GameController>.Instance.getRouteIndexDecided(this);
                UniqueComponent<GameController>.Instance.setSelectedRoute(this, decidedIndex);
                return Next[decidedIndex].gameObject;
            }

            if (Type == PhaseType.Check_Boss_HP)
            {
                var decidedIndex = UniqueComponent<GameController>.Instance.getNextIndexCheckBossHP(this);
                return Next[decidedIndex].gameObject;
            }

            if (Type == PhaseType.Select_Random_Route)
            {
                return Next[Davinci.Random.Range(0, Next.Count - 1)].gameObject;
            }


            if (UniqueComponent<GameController>.Instance.IsFalteredInThisPhase
                && UniqueComponent<GameController>.Instance.isSetFalteredRoute())
            {
                var falteredRoute = UniqueComponent<GameController>.Instance.FalteredRoute.gameObject;
                // The stored route is cleared as it is taken, so it is followed once and later
                // phases fall back to their own Next.
                UniqueComponent<GameController>.Instance.resetFalteredRoute();
                return falteredRoute;
            }

            var result = Next.FirstOrDefault();
            return result == null ? null : result.gameObject;
        }

        public string getPhaseId()
        {
            return Name;
        }

        public float getWaitTime()
        {
            // Wait phases keep the duration in Param[0], and every other type reads it from
            // Param[3]. float.Parse follows the current culture's decimal separator.
            return float.Parse(Type == PhaseType.Wait ? Param[0] : Param[3]);
        }

        public float getWaitTimeForEnterPhase()
        {
            // Unlike getWaitTime, this reads the serialized WaitTime field rather than Param.
            return WaitTime;
        }

        public float getMoveSpeed()
        {
            // Move and Turn phases both keep their speed in Param[0].
            return float.Parse(Param[0]);
        }

        public float getTurnSpeed()
        {
            return float.Parse(Param[0]);
        }

        public string getOpenTextId()
        {
            // Param[0] holds a text id, which Player.openText translates before display.
            return Param[0];
        }

        /// <summary>
        /// 選択肢テキスト情報リストをもらう
        /// </summary>
        /// <returns>選択肢テキスト情報リスト</returns>
        public List<RouteInfo> getRouteMessageTextId()
        {
            // Drops slots 4 and 5, then reads the rest as text id and difficulty pairs. For
            // example, Param ["a","0","b","2","1","x"] becomes ["a","0","b","2"], giving routes
            // (a, Easy) and (b, Hard). Entries past index 5 join the pairs too, and an odd
            // leftover entry is ignored because Count() / 2 rounds down.
            var sequence = Param.Where((x, i) => i != Route_Default_Index && i != Route_Specify_Complete_Item_Index);
            return Enumerable.Range(0, sequence.Count() / 2).Select(x => x * 2).Select(x =>
            {
                var result = new RouteInfo();
                result.Difficulty = (RouteInfo.RouteDifficulty)(int.Parse(sequence.ElementAt(x + 1)));
                result.TextId = sequence.ElementAt(x);
                return result;
            }).ToList();
        }

        public string getSpawnMissionId()
        {
            return Param[0];
        }

        /// <summary>
        /// 初期選択肢のインデックスを取得
        /// </summary>
        /// <returns>初期選択肢のインデックス</returns>
        public int getRouteDefaultIndex()
        {
            // Slot 4 is one of the two that getRouteMessageTextId skips, so it is never read as a
            // route.
            return int.Parse(Param[Route_Default_Index]);
        }

        /// <summary>
        /// コンプリートボタンが押されているかどうかによって、決まるルートの数値
        /// </summary>
        public string getRouteReleaseCompleteItem()
        {
            return Param[Route_Specify_Complete_Item_Index];
        }

        public SubStoryInfo getSubstoryInfo()
        {
            var result = new SubStoryInfo();
            // Sub story phases use Param[0] to [2] as title, agent image id and agent name, in
            // that order.
            result.SubStoryTitle = Param[0];
            result.AgentImageId = Param[1];
            result.AgentName = Param[2];
            return result;
        }

        public PlayerLightInfo getPlayerLightInfo()
        {
            var result = new PlayerLightInfo();
            // Param[0] to [2] become range, spot angle and intensity, which
            // Player.changeSpotLightState copies onto the player light.
            result.Range = float.Parse(Param[0]);
            result.SpotAngle = float.Parse(Param[1]);
            result.Intensity = float.Parse(Param[2]);
            return result;
        }

        public string getSFXName()
        {
            return Param[0];
        }

        public string getWaitBossAnimationName()
        {
            return Param[0];
        }

        public bool isGoToNextPhaseWhenAttacked()
        {
            // An empty Param means false. Otherwise bool.Parse accepts "True" or "false" in any
            // letter case and throws on other text.
            return Param.Length == 0 ? false : bool.Parse(Param[0]);
        }

        public bool isGoToNextPhaseWhenFaltered()
        {
            // Needs at least two entries, so a lone attacked flag in Param[0] leaves this false.
            return Param.Length < 2 ? false : bool.Parse(Param[1]);
        }

        public int getCountThresholdCheckBossHP()
        {
            return int.Parse(Param[0]);
        }

        public IEnumerable<float> getThresholdsCheckBossHP()
        {
            // Param[0] gives the count of thresholds that follow. For example,
            // ["2","0.5","0.2","x"] yields 0.5 and 0.2 and never parses "x". The sequence is lazy,
            // so parsing happens each time it is enumerated.
            return Param.Skip(1).Take(getCountThresholdCheckBossHP()).Select(x => float.Parse(x));
        }

        public string getKillTargetZombiePhaseId()
        {
            return Param[0];
        }

        public bool isShootingPhase()
        {
            return Type == PhasingPoint.PhaseType.Shooting_Target_Kill
                || Type == PhasingPoint.PhaseType.Shooting_Time_Limit;
        }

        public PhasingPoint getFalteredRoute()
        {
            // The faltered route is the second Next entry. With fewer than two entries, the list
            // indexer throws ArgumentOutOfRangeException.
            return Next[1];
        }

        /// <summary>
        /// フェーズ種別
        /// </summary>
        public enum PhaseType
        {
            /// <summary>
            /// Values count up from 0 in this order, and Player.getPhaseType hands them out as
            /// ints, so inserting or reordering members changes the numbers its callers receive.
            /// </summary>
            Spawn,
            Wait,
            Move,
            Turn,
            OpenText,
            CloseText,
            Shooting_Target_Kill,
            Shooting_Time_Limit,
            Branch_Route,
            Clear,
            Sub_Story_Started,
            Change_Spot_Light_State,
            Play_SFX,
            Display_Shot_Guard,
            Close_Shot_Guard,
            Fade_Out,
            Fade_In,
            Mission_Level_Up,
            Set_Wait_Boss_Animation,
            Check_Boss_HP,
            Kill_Target_Zombie,
            Release_Wait_Boss_Animation,
            Select_Random_Route,
            Set_Faltered_Route,
        }

        public class RouteInfo
        {
            public RouteDifficulty Difficulty
            {
                get;
                set;
            }

            public string TextId
            {
                get;
                set;
            }

            public enum RouteDifficulty
            {
                /// <summary>
                /// getRouteMessageTextId casts the parsed integer straight to this enum, so 0 is
                /// Easy through 5 is God, and other numbers pass through as unnamed values.
                /// </summary>
                Easy,
                Normal,
                Hard,
                Extra,
                Devil,
                God
            }
        }

        public class SubStoryInfo
        {
            public string SubStoryTitle
            {
                get;
                set;
            }

            public string AgentImageId
            {
                get;
                set;
            }

            public string AgentName
            {
                get;
                set;
            }
        }

        public class PlayerLightInfo
        {
            public float Range
            {
                get;
                set;
            }

            public float SpotAngle
            {
                get;
                set;
            }

            public float Intensity
            {
                get;
                set;
            }
        }

        /// <summary>
        /// デバッグ用描画
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            // When selected, Move and Spawn points get a green wire sphere. Every
            // PhaseGeneratePoint under the parent GameField that generates this phase is then
            // marked in yellow.
            if (Type == PhaseType.Move || Type == PhaseType.Spawn)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(transform.position, 0.4f);
            }

            Gizmos.color = Color.yellow;
            var generatePoints = GetComponentInParent<GameField>().GetComponentsInChildren<PhaseGeneratePoint>()
                .Where(x => x.GeneratePhase == this);

            foreach (var generatePoint in generatePoints)
            {
                Gizmos.DrawWireSphere(generatePoint.transform.position, 0.4f);
            }
        }

        /// <summary>
        /// spawn地点から進行方向ベクトルを描画&進行方向ベクトルからmove地点もしくはターン地点に線を描画
        /// </summary>
        private void OnDrawGizmos()
        {
            if (Type == PhaseType.Spawn)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawRay(transform.position, transform.TransformDirection(Vector3.forward) * 5);
            }

            if (!(Type == PhaseType.Move || Type == PhaseType.Spawn))
            {
                return;
            }

            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(transform.position, 0.2f);
            // A fresh visited set for each draw keeps the walk from repeating or looping.
            drawMoveOrTurnPoint(this, this, new HashSet<PhasingPoint>());
        }

        /// <summary>
        /// Walks Next recursively through non-Move phases, each phase once. Turn phases draw a
        /// direction ray and keep walking, while a Move phase draws a line and ends that branch.
        /// All lines start at this point's position.
        /// </summary>
        private void drawMoveOrTurnPoint(PhasingPoint from, PhasingPoint next, HashSet<PhasingPoint> visited)
        {
            foreach (var nextPoint in next.Next)
            {
                // Null entries in Next are skipped. HashSet.Add returning false stops a phase
                // reached twice, including through a cycle, from being walked again.
                if (nextPoint == null || !visited.Add(nextPoint))
                {
                    continue;
                }

                if (nextPoint.Type == PhaseType.Move)
                {
                    drawMoveLine(nextPoint);
                }
                else if (nextPoint.Type == PhaseType.Turn)
                {
                    drawTurnLine(nextPoint);
                    drawMoveOrTurnPoint(from, nextPoint, visited);
                }
                else
                {
                    drawMoveOrTurnPoint(from, nextPoint, visited);
                }
            }
        }

        private void drawMoveLine(PhasingPoint movePoint)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, movePoint.transform.position);
        }

        private void drawTurnLine(PhasingPoint turnPoint)
        {
            Gizmos.color = Color.cyan;
            // Normalizing keeps the turn ray at five units, whatever the distance to the turn
            // point.
            Gizmos.DrawRay(transform.position, ((turnPoint.transform.position - transform.position).normalized) * 5);
        }
    }
}
