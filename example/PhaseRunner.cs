// The phase runner's part (a PlayMaker FSM in the Player prefab, a host asset): it walks the phase
// graph through Player's calls in the FSM's order and prints each phase it passes.
using System;
using Davinci.Unity.Utils;
using Renlenia;
using UnityEngine;
using Type = Renlenia.PhasingPoint.PhaseType;

namespace Example
{
    public static class PhaseRunner
    {
        /// <summary>
        /// Starts at Player's first phase and ends when getNextPhase returns null, when a Clear
        /// phase has completed, or when canTransitionNextPhase refuses. Each point is made current
        /// before its type is read and its action runs.
        /// </summary>
        public static void Walk()
        {
            var player = UnityEngine.Object.FindObjectOfType<Player>();
            var controller = UniqueComponent<GameController>.Instance;
            var pp = player.getFirstPhase();
            while (pp != null)
            {
                player.setCurrentPhase(pp);
                // Player's answer is cast to PhasingPoint.PhaseType, aliased as Type. Types with
                // no case below, such as Spawn, Branch_Route or Check_Boss_HP, run no action here
                // and go straight to the transition check.
                var type = (Type)player.getPhaseType(pp);
                Console.WriteLine("phase {0} ({1})", pp.name, type);
                switch (type)
                {
                    // A Wait phase moves the engine clock forward by the time Player reads from
                    // the point, so timed engine work runs before the walk goes on.
                    case Type.Wait: Engine.Advance(player.getWaitTime(pp)); break;
                    case Type.Move: Console.WriteLine("  move speed " + player.getMoveSpeed(pp)); break;
                    case Type.Turn: Console.WriteLine("  turn speed " + player.getTurnSpeed(pp)); break;
                    // The text is read from GameController after openText, so the printed value is
                    // what the controller holds once Player has opened it.
                    case Type.OpenText: player.openText(pp); Console.WriteLine("  text " + controller.PhaseText); break;
                    case Type.CloseText: player.closeText(); break;
                    case Type.Change_Spot_Light_State: player.changeSpotLightState(pp); break;
                    case Type.Play_SFX: player.playSFX(pp); break;
                    case Type.Display_Shot_Guard: player.displayShotGuard(); break;
                    case Type.Close_Shot_Guard: player.closeShotGuard(); break;
                    case Type.Fade_In: player.fadeIn(); break;
                    case Type.Fade_Out: player.fadeOut(); break;
                    case Type.Mission_Level_Up: player.missionLevelUp(); break;
                    case Type.Set_Wait_Boss_Animation: player.setWaitBossAnimation(pp); break;
                    case Type.Release_Wait_Boss_Animation: player.releaseWaitBossAnimation(); break;
                    case Type.Set_Faltered_Route: player.setFalteredRoute(pp); break;
                    case Type.Kill_Target_Zombie: Console.WriteLine("  target killed " + player.isTargetKilled(pp)); break;
                    case Type.Clear: player.clearMission(); break;
                }
                // The check comes after the phase's action. A phase that may not move on stops the
                // whole walk; it does not skip to a later phase.
                if (!player.canTransitionNextPhase(pp))
                {
                    Console.WriteLine("  waits: the phase's targets are not killed");
                    return;
                }
                player.completePhase();
                // Once Clear is completed the walk stops, even if that point lists next phases.
                if (type == Type.Clear)
                {
                    return;
                }
                // The finished point is kept in from because pp is replaced next. A branch's route
                // index is therefore read from the branch that was left, not from the point it led
                // to.
                var from = pp;
                pp = player.getNextPhase(from);
                if (type == Type.Branch_Route)
                {
                    Console.WriteLine("  route " + player.getRouteIndex(from));
                }
            }
        }
    }
}
