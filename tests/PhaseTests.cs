using System;
using System.Collections.Generic;
using System.Linq;
using Davinci.Unity.Utils;
using UnityEngine;
using Xunit;

namespace Renlenia.Tests
{
    public class PhaseTests
    {
        private readonly GameObject field;

        /// <summary>
        /// Runs before every test. Reset clears the engine world and the text table is emptied, so
        /// that objects, registered prefabs and translations from one test never reach the next.
        /// The tagged camera and light are created before any player exists; the walk test later
        /// reads the player's light settings from the PlayerLight object.
        /// </summary>
        public PhaseTests()
        {
            Engine.Reset();
            Translator.Texts.Clear();
            new GameObject("Camera").tag = "MainCamera";
            new GameObject("Light") { tag = "PlayerLight" }.AddComponent<Light>();
            field = new GameObject("GameMain");
            field.AddComponent<GameField>();
        }

        /// <summary>
        /// Parents every point under the field object, so lookups that search the field also find
        /// points made later in a test. Next starts as an empty list, so a point with no links is a
        /// dead end until link adds targets.
        /// </summary>
        private PhasingPoint point(string name, PhasingPoint.PhaseType type, params string[] param)
        {
            var go = new GameObject(name);
            go.transform.SetParent(field.transform);
            var pp = go.AddComponent<PhasingPoint>();
            pp.Type = type;
            pp.Param = param;
            pp.Next = new List<PhasingPoint>();
            return pp;
        }

        /// <summary>
        /// Appends targets in the given order, and the order matters: branch and HP-check phases
        /// choose a next point by its index. Returning from lets calls nest, so a graph can be
        /// built from the clear end backwards.
        /// </summary>
        private static PhasingPoint link(PhasingPoint from, params PhasingPoint[] next)
        {
            from.Next.AddRange(next);
            return from;
        }

        private static GameController controller { get { return UniqueComponent<GameController>.Instance; } }

        /// <summary>
        /// MaxHP is fixed at 100, so hp is also the percentage the HP check compares with its
        /// thresholds. The boss is set on the controller's reactive Boss value. The walk test reads
        /// back an animation variable from the FSM added here.
        /// </summary>
        private static Boss boss(float hp)
        {
            var go = new GameObject("Boss");
            go.AddComponent<PlayMakerFSM>().FsmName = "行動制御";
            var b = go.AddComponent<Boss>();
            b.HP = hp;
            b.MaxHP = 100;
            controller.Boss.Value = b;
            return b;
        }

        /// <summary>
        /// The prefab is disabled before it is registered, so its own components stay inactive.
        /// Player.create then clones it at the given position and rotation.
        /// </summary>
        private static Player player()
        {
            var prefab = new GameObject("PlayerPrefab");
            prefab.SetActive(false);
            prefab.AddComponent<Player>();
            Resources.Register("Prefabs/Game/Player", prefab);
            return Player.create(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
        }

        [Fact]
        public void PlayerIsClonedUnderTheFieldWhereAsked()
        {
            var p = player();

            // The clone takes the plain name "Player", not the prefab's name. It sits under the
            // field and is active even though its prefab was disabled.
            Assert.Equal("Player", p.gameObject.name);
            Assert.Same(field.transform, p.transform.parent);
            Assert.Equal(3f, p.transform.position.z);
            Assert.True(p.gameObject.activeSelf);
        }

        [Fact]
        public void PlayerWalksThePhasesThroughTheController()
        {
            // The graph is built from its end. spawn → text → light → sfx → branch → waitBoss →
            // check, and check then leads to one of three wait points. Only hp2 goes on to clear.
            var clear = point("clear", PhasingPoint.PhaseType.Clear);
            var hpLow = link(point("hp2", PhasingPoint.PhaseType.Wait, "0"), clear);
            var check = link(point("check", PhasingPoint.PhaseType.Check_Boss_HP, "2", "0.5", "0.2"),
                point("hp0", PhasingPoint.PhaseType.Wait, "0"), point("hp1", PhasingPoint.PhaseType.Wait, "0"), hpLow);
            var waitBoss = link(point("waitBoss", PhasingPoint.PhaseType.Set_Wait_Boss_Animation, "roar"), check);
            var branch = link(point("branch", PhasingPoint.PhaseType.Branch_Route, "t0", "0", "t1", "2", "1", "x"),
                point("route0", PhasingPoint.PhaseType.Clear), waitBoss);
            var sfx = link(point("sfx", PhasingPoint.PhaseType.Play_SFX, "gong"), branch);
            var light = link(point("light", PhasingPoint.PhaseType.Change_Spot_Light_State, "10", "30", "2.5"), sfx);
            var text = link(point("text", PhasingPoint.PhaseType.OpenText, "@TEXT_1@"), light);
            link(point("spawn", PhasingPoint.PhaseType.Spawn), text);
            // Gives the OpenText key a translation, so PhaseText can be checked against the
            // translated value rather than the raw key.
            Translator.Texts["@TEXT_1@"] = "Go";
            // With boss(10) the ratio is 10/100 = 0.1, which is below both 0.5 and 0.2. The check
            // therefore takes its third next, hpLow, and the walk passes through hp2.
            boss(10);
            var p = player();
            var walked = new List<string>();

            // The loop stands in for the player's own phase runner. It makes the phase current,
            // runs only the effect for its type, requires that the phase can advance, and
            // completes it. The walk ends when getNextPhase returns null after clear.
            for (var go = p.getFirstPhase(); go != null; go = p.getNextPhase(go))
            {
                p.setCurrentPhase(go);
                walked.Add(go.name);
                switch ((PhasingPoint.PhaseType)p.getPhaseType(go))
                {
                    case PhasingPoint.PhaseType.OpenText: p.openText(go); break;
                    case PhasingPoint.PhaseType.Change_Spot_Light_State: p.changeSpotLightState(go); break;
                    case PhasingPoint.PhaseType.Play_SFX: p.playSFX(go); break;
                    case PhasingPoint.PhaseType.Set_Wait_Boss_Animation: p.setWaitBossAnimation(go); break;
                    case PhasingPoint.PhaseType.Clear: p.clearMission(); break;
                }
                Assert.True(p.canTransitionNextPhase(go));
                p.completePhase();
            }

            Assert.Equal(new[] { "spawn", "text", "light", "sfx", "branch", "waitBoss", "check", "hp2", "clear" }, walked);
            Assert.Equal("Go", controller.PhaseText);
            Assert.Equal(new[] { 10f, 30f, 2.5f }, new[] { p.PlayerLight.range, p.PlayerLight.spotAngle, p.PlayerLight.intensity });
            Assert.Equal("gong", SoundPlayer.LastPlayed);
            // The branch is expected to pick its second next, waitBoss, and record route index 1.
            // If it took route0 instead, the walk would stop at an early clear and the list above
            // would fail.
            Assert.Equal(1, p.getRouteIndex(branch.gameObject));
            Assert.Equal("roar", controller.Boss.Value.GetComponent<PlayMakerFSM>().Variables["待ち受け再生するアニメーション"]);
            Assert.True(controller.IsMissionCleared);
        }

        [Theory]
        [InlineData(60, "hp0")]
        [InlineData(40, "hp1")]
        [InlineData(10, "hp2")]
        public void BossHpCheckFollowsTheThresholdsReached(float hp, string expected)
        {
            // Thresholds 0.5 and 0.2 split the three routes. 60 is not below either, so hp0; 40 is
            // below 0.5 only, so hp1; 10 is below both, so hp2. The extra trailing "9" does not
            // send the check to a fourth next point.
            var check = link(point("check", PhasingPoint.PhaseType.Check_Boss_HP, "2", "0.5", "0.2", "9"),
                point("hp0", PhasingPoint.PhaseType.Wait), point("hp1", PhasingPoint.PhaseType.Wait), point("hp2", PhasingPoint.PhaseType.Wait));
            boss(hp);

            Assert.Equal(expected, check.getNext().name);
        }

        [Fact]
        public void RandomRouteReachesEveryNextAndFalteredRouteIsTakenOnce()
        {
            var random = link(point("random", PhasingPoint.PhaseType.Select_Random_Route),
                point("r0", PhasingPoint.PhaseType.Wait), point("r1", PhasingPoint.PhaseType.Wait), point("r2", PhasingPoint.PhaseType.Wait));
            // 200 draws over three targets make it very unlikely that a correct random pick misses
            // one. The test compares the distinct sorted names, so it ignores how often each
            // target is drawn.
            Assert.Equal(new[] { "r0", "r1", "r2" }, Enumerable.Range(0, 200).Select(_ => random.getNext().name).Distinct().OrderBy(x => x));

            var setRoute = link(point("set", PhasingPoint.PhaseType.Set_Faltered_Route),
                point("normal", PhasingPoint.PhaseType.Wait), point("faltered", PhasingPoint.PhaseType.Wait));
            var waiting = link(point("waiting", PhasingPoint.PhaseType.Wait, "false", "true"), point("after", PhasingPoint.PhaseType.Wait));
            var p = player();
            // Registers the Set_Faltered_Route point. The next getNextPhase on a phase marked as
            // faltered goes to that point's second target, "faltered", instead of the phase's own
            // next.
            p.setFalteredRoute(setRoute.gameObject);
            p.setCurrentPhase(waiting.gameObject);
            // Lets the engine run a frame after the phase change, before the flag is first
            // checked.
            Engine.Step();
            Assert.False(p.isFalteredInThisPhase(waiting.gameObject));
            controller.IsFalteredInThisPhase = true;

            // The faltered check needs both the controller flag and the waiting point's second
            // parameter ("true"). The single-parameter point stays false even while the flag is
            // set.
            Assert.True(p.isFalteredInThisPhase(waiting.gameObject));
            Assert.False(p.isFalteredInThisPhase(point("attackedOnly", PhasingPoint.PhaseType.Wait, "true").gameObject));
            Assert.False(p.isAttackedInThisPhase(waiting.gameObject));
            // The faltered detour is taken only once. The second call on the same phase goes back
            // to its normal next, "after".
            Assert.Equal("faltered", p.getNextPhase(waiting.gameObject).name);
            Assert.Equal("after", p.getNextPhase(waiting.gameObject).name);
            p.setCurrentPhase(setRoute.gameObject);
            // Making the set-route point current clears the controller's faltered flag, so a new
            // phase starts unfaltered.
            Assert.False(controller.IsFalteredInThisPhase);
        }

        [Fact]
        public void ParameterReadersDropAnOddRouteEntryAndReadTheWaitTimeByType()
        {
            var routes = point("branch", PhasingPoint.PhaseType.Branch_Route, "t0", "0", "t1", "2", "1", "x", "t2", "1", "odd")
                .getRouteMessageTextId();

            // Nine parameters produce three routes, read as text id and difficulty (0 Easy, 1
            // Normal, 2 Hard). The "1","x" entry and the trailing unpaired "odd" are dropped.
            Assert.Equal(new[] { "t0:Easy", "t1:Hard", "t2:Normal" }, routes.Select(r => r.TextId + ":" + r.Difficulty));
            Assert.Equal(2f, point("wait", PhasingPoint.PhaseType.Wait, "2").getWaitTime());
            // Shooting_Time_Limit reads its time from the fourth parameter, while Wait reads it
            // from the first. A non-numeric time throws FormatException and is not replaced by a
            // default.
            Assert.Equal(7f, point("shoot", PhasingPoint.PhaseType.Shooting_Time_Limit, "a", "b", "c", "7").getWaitTime());
            Assert.Throws<FormatException>(() => point("bad", PhasingPoint.PhaseType.Wait, "soon").getWaitTime());
        }

        [Fact]
        public void TargetKillPhasesWaitForTheirRequiredZombies()
        {
            var shoot = point("shoot", PhasingPoint.PhaseType.Shooting_Target_Kill);
            var kill = point("kill", PhasingPoint.PhaseType.Kill_Target_Zombie, "shoot");
            var zombie = new GameObject("zombie");
            zombie.transform.SetParent(field.transform);
            var generate = zombie.AddComponent<PhaseGeneratePoint>();
            // The generate point is tied to the shoot phase and marked as a required kill. Until
            // it appears in controller.Killed, neither the shoot phase nor the kill phase (which
            // names "shoot" in its parameter) may go on.
            generate.GeneratePhase = shoot;
            generate.IsRequireKill = true;
            var p = player();

            Assert.False(p.canTransitionNextPhase(shoot.gameObject));
            Assert.False(p.isTargetKilled(kill.gameObject));
            controller.Killed.Add(generate);
            Assert.True(p.canTransitionNextPhase(shoot.gameObject));
            Assert.True(p.isTargetKilled(kill.gameObject));
        }

        [Fact]
        public void SpawnGizmosShowItsFacingTheTurnAndTheMove()
        {
            var spawn = point("spawn", PhasingPoint.PhaseType.Spawn);
            var turn = point("turn", PhasingPoint.PhaseType.Turn);
            var move = point("move", PhasingPoint.PhaseType.Move);
            turn.transform.position = new Vector3(2, 0, 0);
            move.transform.position = new Vector3(3, 0, 4);
            link(spawn, turn);
            // move and a back point that loops to turn both follow turn. The expected list has no
            // repeated entries, so the cycle back to turn adds no extra drawing.
            link(turn, move, link(point("back", PhasingPoint.PhaseType.Wait), turn));
            var generate = new GameObject("generate");
            generate.transform.SetParent(field.transform);
            generate.transform.position = new Vector3(9, 0, 0);
            generate.AddComponent<PhaseGeneratePoint>().GeneratePhase = spawn;

            // Draws the gizmos for spawn alone; calls are recorded in Gizmos.Drawn and compared by
            // kind, colour, endpoints and radius.
            Engine.DrawGizmos(spawn.gameObject);

            var o = Vector3.zero;
            // The spawn sits at the origin. Both cyan rays have length 5: one follows the spawn's
            // facing along z, and the other points toward turn at x = 2, giving (5,0,0). The
            // yellow line runs from the spawn to move. The yellow wire sphere marks the generate
            // point that spawns this phase.
            Assert.Equal(new[]
            {
                ("Ray", Color.cyan, o, new Vector3(0, 0, 5), 0f),
                ("Sphere", Color.magenta, o, o, 0.2f),
                ("Ray", Color.cyan, o, new Vector3(5, 0, 0), 0f),
                ("Line", Color.yellow, o, move.transform.position, 0f),
                ("WireSphere", Color.green, o, o, 0.4f),
                ("WireSphere", Color.yellow, generate.transform.position, o, 0.4f),
                ("Sphere", Color.magenta, move.transform.position, o, 0.2f),
            }, Gizmos.Drawn.Select(c => (c.Kind, c.Color, c.From, c.To, c.Radius)));
        }
    }
}
