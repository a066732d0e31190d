using System;
using System.Collections.Generic;
using System.Linq;
using Davinci.Unity.Utils;
using UniRx;
using UnityEngine;

namespace Renlenia
{
    /// <summary>
    /// The mission's state as the phases read it. There is no combat system: the boss, kills, attacks and
    /// falters are plain data that the game (or the host) sets.
    /// </summary>
    public class GameController : UniqueComponent<GameController>
    {
        public ReactiveProperty<Boss> Boss = new ReactiveProperty<Boss>();

        /// <summary>
        /// The generate points whose zombie was killed.
        /// </summary>
        public HashSet<PhaseGeneratePoint> Killed = new HashSet<PhaseGeneratePoint>();

        /// <summary>
        /// The player attacked the boss in the current phase; cleared when the phase changes.
        /// </summary>
        public bool IsAttackedInThisPhase { get; set; }

        /// <summary>
        /// The boss faltered in the current phase; cleared when the phase changes.
        /// </summary>
        public bool IsFalteredInThisPhase { get; set; }

        public PhasingPoint FalteredRoute { get; private set; }

        public Dictionary<PhasingPoint, int> SelectedRoutes = new Dictionary<PhasingPoint, int>();

        public int MissionLevel { get; set; }

        /// <summary>
        /// The phase text on screen, null when closed.
        /// </summary>
        public string PhaseText { get; private set; }

        public bool IsShotGuardDisplayed { get; private set; }

        public bool IsFadedOut { get; private set; }

        public bool IsMissionCleared { get; private set; }

        private Player watchedPlayer;

        private void Update()
        {
            // Follows the player's phase so that attacks and falters count for one phase only.
            if (watchedPlayer != null)
            {
                return;
            }

            watchedPlayer = FindObjectOfType<Player>();
            if (watchedPlayer != null)
            {
                watchedPlayer.getUpdateCurrentPhaseAsObservable().Subscribe(_ =>
                {
                    IsAttackedInThisPhase = false;
                    IsFalteredInThisPhase = false;
                }).AddTo(watchedPlayer);
            }
        }

        public int getRouteIndexDecided(PhasingPoint pp)
        {
            return pp.getRouteDefaultIndex();
        }

        public void setSelectedRoute(PhasingPoint pp, int index)
        {
            SelectedRoutes[pp] = index;
        }

        /// <summary>
        /// The branch taken at a point, else its default.
        /// </summary>
        public int getRouteIndex(PhasingPoint pp)
        {
            int index;
            return SelectedRoutes.TryGetValue(pp, out index) ? index : pp.getRouteDefaultIndex();
        }

        /// <summary>
        /// The number of thresholds that the boss's HP ratio has fallen to, e.g. 0.4 against 0.5 and 0.2 is 1.
        /// </summary>
        public int getNextIndexCheckBossHP(PhasingPoint pp)
        {
            var ratio = Boss.Value.HP / Boss.Value.MaxHP;
            return pp.getThresholdsCheckBossHP().Count(x => ratio <= x);
        }

        public bool isSetFalteredRoute()
        {
            return FalteredRoute != null;
        }

        public void setFalteredRoute(PhasingPoint pp)
        {
            FalteredRoute = pp.getFalteredRoute();
        }

        public void resetFalteredRoute()
        {
            FalteredRoute = null;
        }

        /// <summary>
        /// A target-kill shooting phase ends only when the zombies that it must kill are dead.
        /// </summary>
        public bool canTransitionNextPhase(PhasingPoint pp)
        {
            return pp.Type != PhasingPoint.PhaseType.Shooting_Target_Kill || isRequiredKilled(pp.getPhaseId());
        }

        public bool isTargetKilled(PhasingPoint pp)
        {
            return isRequiredKilled(pp.getKillTargetZombiePhaseId());
        }

        public bool isGoToNextPhaseOnAttackedInThisPhase(PhasingPoint pp)
        {
            return IsAttackedInThisPhase && pp.isGoToNextPhaseWhenAttacked();
        }

        public bool isGoToNextPhaseOnFalteredInThisPhase(PhasingPoint pp)
        {
            return IsFalteredInThisPhase && pp.isGoToNextPhaseWhenFaltered();
        }

        public void displayPhaseText(string text)
        {
            PhaseText = text;
        }

        public void closePhaseText()
        {
            PhaseText = null;
        }

        public void displayPhaseShotGuard()
        {
            IsShotGuardDisplayed = true;
        }

        public void closePhaseShotGuard()
        {
            IsShotGuardDisplayed = false;
        }

        public void phaseFadeOut()
        {
            IsFadedOut = true;
        }

        public void phaseFadeIn()
        {
            IsFadedOut = false;
        }

        public void clearPhase()
        {
            IsMissionCleared = true;
            Debug.Log("mission cleared");
        }

        /// <summary>
        /// Whether every zombie that must be killed, generated by the phase of that id, is in Killed.
        /// </summary>
        private bool isRequiredKilled(string phaseId)
        {
            return UniqueComponent<GameField>.Instance.GetComponentsInChildren<PhaseGeneratePoint>()
                .Where(x => x.IsRequireKill && x.GeneratePhase != null && x.GeneratePhase.getPhaseId() == phaseId)
                .All(x => Killed.Contains(x));
        }
    }

    /// <summary>
    /// The mission's boss, as the phases read it: its HP.
    /// </summary>
    public class Boss : Davinci.Unity.MyMonoBehaviour
    {
        public float HP;

        public float MaxHP;
    }
}
