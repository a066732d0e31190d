using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Renlenia.Tests
{
    public class ScenesTests
    {
        /// <summary>
        /// Scenes that other scenes move to are registered with empty builders, so those loads
        /// succeed and only the active scene's name changes.
        /// </summary>
        public ScenesTests()
        {
            Engine.Reset();
            foreach (var name in new[] { "Prologue", SceneCoordinator.Title_Scene })
            {
                SceneManager.Register(name, () => { });
            }
        }

        /// <summary>
        /// Writes a field by reflection, including a non-public one, so a test can shorten a
        /// scene's timeout. A misspelled name gives a null FieldInfo, and the SetValue call then
        /// throws.
        /// </summary>
        internal static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        [Fact]
        public void BlankFreesAssetsThenGoesToPrologueWithTheFadeAfterHalfASecond()
        {
            var fade = new GameObject("SMFadeTransition");
            Resources.Register("Transitions/SMFadeTransition", fade);
            SceneManager.Register("Blank", () => new GameObject("Blank").AddComponent<Blank>());
            var unloads = Resources.UnloadCount;

            SceneManager.LoadScene("Blank");
            // Loading Blank unloads resources at once, counted against the value taken before the
            // load.
            Assert.Equal(unloads + 1, Resources.UnloadCount);
            Engine.Step();
            // At 0.45 s the scene is still Blank; the extra 0.05 s reaches 0.5 s, and the switch
            // happens then. The fade prefab is placed as the coordinator's first child.
            Engine.Advance(0.45f);
            Assert.Equal("Blank", SceneManager.GetActiveScene().name);
            Engine.Advance(0.05f);

            Assert.Equal("Prologue", SceneManager.GetActiveScene().name);
            Assert.Equal("SMFadeTransition", SceneCoordinator.Instance.transform.GetChild(0).gameObject.name);
        }

        [Fact]
        public void CautionReturnsToTitleAfterItsTimeoutUnlessDestroyedFirst()
        {
            Caution caution = null;
            // The builder stores the new component in caution, so the test can destroy it later,
            // and sets its timeout to 2 s.
            SceneManager.Register("Caution", () => { caution = new GameObject("Caution").AddComponent<Caution>(); Set(caution, "Timeout", 2f); });
            var coordinator = SceneCoordinator.Instance;

            SceneManager.LoadScene("Caution");
            Engine.Step();
            Engine.Advance(1.9f);
            Assert.Equal("Caution", SceneManager.GetActiveScene().name);
            Engine.Advance(0.1f);
            Assert.Equal(SceneCoordinator.Title_Scene, SceneManager.GetActiveScene().name);
            // Returning to the title keeps the same coordinator instance rather than creating a
            // new one.
            Assert.Same(coordinator, SceneCoordinator.Instance);

            SceneManager.LoadScene("Caution");
            Engine.Step();
            Object.Destroy(caution.gameObject);
            // Replaces the title builder with one that fails the test. Advancing well past the 2 s
            // timeout then shows that destroying the Caution object stopped its pending return.
            SceneManager.Register(SceneCoordinator.Title_Scene, () => Assert.Fail("no return to title once destroyed"));
            Engine.Advance(3f);
        }

        [Fact]
        public void PauseTurnsOffWhatWasOnAndResumeTurnsBackExactlyThose()
        {
            var first = new GameObject("first").AddComponent<Pausable>();
            var on = new GameObject("on").AddComponent<Light>();
            var off = new GameObject("off").AddComponent<Light>();
            on.transform.SetParent(first.transform);
            off.transform.SetParent(first.transform);
            off.enabled = false;
            var second = new GameObject("second").AddComponent<Pausable>();
            var secondLight = second.gameObject.AddComponent<Light>();
            Engine.Step();

            // Resuming before any pause leaves every light as it was, including the disabled one.
            GamePauseController.resume();
            Assert.True(on.enabled && secondLight.enabled && !off.enabled);

            GamePauseController.pause();
            // A second pause while already paused must not record the now-disabled lights as
            // "off". If it did, the resume below would leave them off.
            GamePauseController.pause();
            Assert.False(on.enabled || off.enabled || secondLight.enabled || first.enabled);

            GamePauseController.resume();
            Assert.True(on.enabled && first.enabled && secondLight.enabled && second.enabled);
            Assert.False(off.enabled);

            Object.Destroy(second.gameObject);
            GamePauseController.pause();
            // The destroyed Pausable is left out of the pause and keeps its enabled flag.
            Assert.True(second.enabled);
        }
    }
}
