/*
 * Drives the player through phases. It keeps the current PhasingPoint and a completion flag as
 * reactive properties. Its other methods take a phase GameObject, look up its PhasingPoint, and
 * either read a value from it or forward to the GameController, the GameField or other helpers.
 * The camera and light are found by tag in Awake, so those tagged objects must exist when a Player
 * is created. create clones the Player prefab under the GameField and places it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Davinci.Unity.Utils;

namespace Renlenia
{
    /// <summary>
    /// プレイヤークラスです
    /// フェーズを一つずつ動かすのに使います
    /// </summary>
    public class Player : Davinci.Unity.MyMonoBehaviour
    {
        public GameObject MainCamera
        {
            get;
            private set;
        }

        public Light PlayerLight
        {
            get;
            private set;
        }

        /// <summary>
        /// Subscribers from getUpdateCurrentPhaseAsObservable are notified when setCurrentPhase
        /// assigns a different phase.
        /// </summary>
        private ReactiveProperty<PhasingPoint> CurrentPhase
        {
            get;
            set;
        }

        private ReactiveProperty<bool> IsPhaseComplete
        {
            get;
            set;
        }

        private void Awake()
        {
            MainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            PlayerLight = GameObject.FindGameObjectWithTag("PlayerLight").GetComponent<Light>();
            CurrentPhase = new ReactiveProperty<PhasingPoint>();
            IsPhaseComplete = new ReactiveProperty<bool>();
        }

        public PhasingPoint getCurrentPhase()
        {
            return CurrentPhase.Value;
        }

        public IObservable<PhasingPoint> getUpdateCurrentPhaseAsObservable()
        {
            return CurrentPhase;
        }

        ///<summary>
        ///現在のフェーズ達成の状態を通知するObservable
        /// 上記と併せて州の巡回ができるため、
        /// すべてのフェーズでフェーズ終了通知が必要になる
        /// プレイヤーが何か達成することでフェーズ終了通知が必要なフェーズがあるため、このObservableが存在する
        ///</summary>
        public IObservable<Unit> getCompletePhaseAsObservable()
        {
            // Emits only when the flag turns true. Because a ReactiveProperty skips assignments
            // equal to its current value, calling completePhase twice in one phase notifies once.
            return IsPhaseComplete.WhereIsTrue();
        }

        ///<summary>
        ///現在のシーンがゲームメインならtrueになる
        ///</summary>
        public bool isMissionStart()
        {
            // Compares only the active scene's name, so any other active scene gives false.
            return SceneManager.GetActiveScene().name == "GameMain";
        }

        public bool canTransitionNextPhase(GameObject pp)
        {
            return UniqueComponent<GameController>.Instance.canTransitionNextPhase(
                convertGameObjectToPhasingPoint(pp));
        }

        public void setCurrentPhase(GameObject pp)
        {
            // The flag is reset before the phase changes, so observers of the new phase see it as
            // incomplete, and the next completePhase is a real change from false to true that
            // notifies again.
            IsPhaseComplete.Value = false;
            CurrentPhase.Value = convertGameObjectToPhasingPoint(pp);
        }

        public void completePhase()
        {
            IsPhaseComplete.Value = true;
        }

        public GameObject getFirstPhase()
        {
            // The first phase comes from the GameField's spawn phase, not from any Next list.
            return UniqueComponent<GameField>.Instance.getSpawnPhase();
        }

        public GameObject getNextPhase(GameObject pp)
        {
            // Delegates to PhasingPoint.getNext, which also updates GameController state for
            // branch and faltered routes. It is not a pure read: a stored faltered route is
            // consumed by the first call.
            return convertGameObjectToPhasingPoint(pp).getNext();
        }

        public int getPhaseType(GameObject pp)
        {
            // Returns the enum value as an int, which depends on the member order in PhaseType.
            return (int)convertGameObjectToPhasingPoint(pp).Type;
        }

        public float getWaitTime(GameObject pp)
        {
            return convertGameObjectToPhasingPoint(pp).getWaitTime();
        }

        public float getMoveSpeed(GameObject pp)
        {
            return convertGameObjectToPhasingPoint(pp).getMoveSpeed();
        }

        public float getTurnSpeed(GameObject pp)
        {
            return convertGameObjectToPhasingPoint(pp).getTurnSpeed();
        }

        public void openText(GameObject pp)
        {
            UniqueComponent<GameController>.Instance
                .displayPhaseText(Translator.get(convertGameObjectToPhasingPoint(pp).getOpenTextId()));
        }

        public void closeText()
        {
            UniqueComponent<GameController>.Instance.closePhaseText();
        }

        public float getWaitTimeForEnterPhase(GameObject pp)
        {
            return convertGameObjectToPhasingPoint(pp).getWaitTimeForEnterPhase();
        }

        public bool isTargetKilled(GameObject pp)
        {
            return UniqueComponent<GameController>.Instance.isTargetKilled(convertGameObjectToPhasingPoint(pp));
        }

        public int getRouteIndex(GameObject pp)
        {
            return UniqueComponent<GameController>.Instance.getRouteIndex(convertGameObjectToPhasingPoint(pp));
        }

        public void clearMission()
        {
            UniqueComponent<GameController>.Instance.clearPhase();
        }

        public void changeSpotLightState(GameObject pp)
        {
            var stateInfo = convertGameObjectToPhasingPoint(pp).getPlayerLightInfo();
            // The three values come from the phase's Param[0] to [2]. A parse failure leaves the
            // light unchanged, because parsing finishes before any assignment.
            PlayerLight.range = stateInfo.Range;
            PlayerLight.spotAngle = stateInfo.SpotAngle;
            PlayerLight.intensity = stateInfo.Intensity;
        }

        public void playSFX(GameObject pp)
        {
            SoundPlayer.playGameSFX(convertGameObjectToPhasingPoint(pp).getSFXName(), false, 1f);
        }

        public void displayShotGuard()
        {
            UniqueComponent<GameController>.Instance.displayPhaseShotGuard();
        }

        public void closeShotGuard()
        {
            UniqueComponent<GameController>.Instance.closePhaseShotGuard();
        }

        public void fadeIn()
        {
            UniqueComponent<GameController>.Instance.phaseFadeIn();
        }

        public void fadeOut()
        {
            UniqueComponent<GameController>.Instance.phaseFadeOut();
        }

        public void missionLevelUp()
        {
            // Adds one to the GameController's mission level each time a level up phase runs.
            UniqueComponent<GameController>.Instance.MissionLevel++;
        }

        public void setWaitBossAnimation(GameObject pp)
        {
            // Writes the phase's animation name into a variable of the boss object's PlayMaker
            // state through PlayMakerHelper. releaseWaitBossAnimation sets a boolean on the same
            // target.
            PlayMakerHelper.setVariables(
                UniqueComponent<GameController>.Instance.Boss.Value.gameObject,
                "行動制御",
                "待ち受け再生するアニメーション",
                convertGameObjectToPhasingPoint(pp).getWaitBossAnimationName());
        }

        public bool isAttackedInThisPhase(GameObject pp)
        {
            return UniqueComponent<GameController>.Instance
                .isGoToNextPhaseOnAttackedInThisPhase(convertGameObjectToPhasingPoint(pp));
        }

        public bool isFalteredInThisPhase(GameObject pp)
        {
            return UniqueComponent<GameController>.Instance
                .isGoToNextPhaseOnFalteredInThisPhase(convertGameObjectToPhasingPoint(pp));
        }

        public void releaseWaitBossAnimation()
        {
            PlayMakerHelper.setVariables(
                UniqueComponent<GameController>.Instance.Boss.Value.gameObject,
                "行動制御",
                "待ち受け再生を中止するかどうか",
                true);
        }

        public void setFalteredRoute(GameObject pp)
        {
            UniqueComponent<GameController>.Instance.setFalteredRoute(convertGameObjectToPhasingPoint(pp));
        }

        public static Player create(Vector3 position, Quaternion rotation)
        {
            // The prefab is cloned under the GameField object and then moved to the given pose.
            // The Player component is read from the clone.
            var instance = PrefabFactory.clone(
                "Prefabs/Game/Player",
                "Player",
                UniqueComponent<GameField>.Instance.gameObject,
                true,
                true
            );

            instance.transform.position = position;
            instance.transform.rotation = rotation;
            return instance.GetComponent<Player>();
        }

        private static PhasingPoint convertGameObjectToPhasingPoint(GameObject pp)
        {
            // Every method that takes a phase GameObject needs it to carry a PhasingPoint, since
            // GetComponent returns null otherwise and the callers dereference the result.
            return pp.GetComponent<PhasingPoint>();
        }
    }
}
